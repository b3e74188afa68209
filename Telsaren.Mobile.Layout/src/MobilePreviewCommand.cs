using System;
using System.Linq;

namespace Telsaren.Mobile.Layout;

/// <summary>Input command sent to the mobile preview.</summary>
/// <param name="Kind">The command kind.</param>
/// <param name="PresetId">The preset id for device selection; null otherwise.</param>
public sealed record MobilePreviewCommand(MobilePreviewCommandKind Kind, string PresetId = null)
{
    /// <summary>Rotates the preview.</summary>
    public static MobilePreviewCommand Rotate { get; } = new(MobilePreviewCommandKind.Rotate);
    /// <summary>Toggles the display of the on-screen keyboard.</summary>
    public static MobilePreviewCommand ToggleKeyboard { get; } = new(MobilePreviewCommandKind.ToggleKeyboard);
    /// <summary>Toggles the preview appearance.</summary>
    public static MobilePreviewCommand ToggleAppearance { get; } = new(MobilePreviewCommandKind.ToggleAppearance);
    /// <summary>Selects a named mobile device preset.</summary>
    public static MobilePreviewCommand SelectDevice(string presetId) => new(MobilePreviewCommandKind.SelectDevice, presetId);
}

/// <summary>Wire encoding for the preview input channel.</summary>
public static class MobilePreviewCommandWire
{
    /// <summary>
    /// Serialize and TryParse share this prefix, so every line written here parses back to an equal
    /// command.
    /// </summary>
    private const string Prefix = "TELSAREN-MOBILE-PREVIEW-COMMAND:";

    /// <summary>Encodes a command as its single wire line (with the channel prefix). Throws
    /// <see cref="ArgumentOutOfRangeException"/> for a malformed device command.</summary>
    public static string Serialize(MobilePreviewCommand command) => command.Kind switch
    {
        MobilePreviewCommandKind.Rotate => Prefix + "rotate",
        MobilePreviewCommandKind.ToggleKeyboard => Prefix + "keyboard",
        MobilePreviewCommandKind.ToggleAppearance => Prefix + "appearance",
        MobilePreviewCommandKind.SelectDevice when IsValidPresetId(command.PresetId) => Prefix + "device:" + command.PresetId,
        _ => throw new ArgumentOutOfRangeException(nameof(command))
    };

    /// <summary>Parses a wire line, returning false for anything that is not a well-formed
    /// preview command.</summary>
    public static bool TryParse(string line, out MobilePreviewCommand command)
    {
        // Only trailing CR and LF are stripped, so lines ending in either still match, while other
        // whitespace makes the match fail. A null line throws here instead of returning false.
        var text = line.TrimEnd('\r', '\n');
        if (text == Prefix + "rotate") { command = MobilePreviewCommand.Rotate; return true; }
        if (text == Prefix + "keyboard") { command = MobilePreviewCommand.ToggleKeyboard; return true; }
        if (text == Prefix + "appearance") { command = MobilePreviewCommand.ToggleAppearance; return true; }
        const string device = Prefix + "device:";
        // The id is checked before a command is built, so parsing never yields a device command
        // that Serialize would reject. For example, "device:Pixel" fails on the capital letter.
        if (text.StartsWith(device, StringComparison.Ordinal) && IsValidPresetId(text.Substring(device.Length)))
        {
            command = MobilePreviewCommand.SelectDevice(text.Substring(device.Length));
            return true;
        }
        command = null;
        return false;
    }

    /// <summary>True when the id is 1..100 characters from the alphabet
    /// [a-z0-9-].</summary>
    public static bool IsValidPresetId(string id) => id is not null
        && id.Length is > 0 and <= 100
        && id.All(c => c is >= 'a' and <= 'z' or >= '0' and <= '9' or '-');
}
