/*
 * Defines a preview scenario that is sent as JSON, plus two small records for control sizing.
 * Serialize validates the scenario first and then checks the length of the JSON it produced.
 * Deserialize checks the length first, then parses and validates, so both directions reject the
 * same scenarios. Validation checks geometry, enum values, text lengths and the device list, then
 * calls the environment's own check.
 */
using System.Linq;
namespace Telsaren.Mobile.Layout;
public sealed record MobilePreviewDevice(string PresetId,string DisplayName); public sealed record MobilePreviewScenario(MobileLayoutEnvironment Environment,bool IsDarkMode,string ProjectName="Mobile Preview",string DeviceName="Custom",string? DevicePresetId=null,System.Collections.Generic.IReadOnlyList<MobilePreviewDevice>? Devices=null,MobileNavigationBarPlacement NavigationBarPlacement=MobileNavigationBarPlacement.Horizontal)
{
    public const int MaximumMessageLength=65_536;
    public string Serialize()
    {
        EnsureValid();
        string json=System.Text.Json.JsonSerializer.Serialize(this,Json);
        // The limit counts UTF-16 characters of the JSON string, not encoded bytes.
        if(json.Length>MaximumMessageLength)throw new System.IO.InvalidDataException("Preview scenario is too large.");
        return json;
    }
    public static MobilePreviewScenario Deserialize(string message)
    {
        // The length is checked before parsing, so oversized input is refused without being
        // parsed.
        if(message.Length>MaximumMessageLength)throw new System.IO.InvalidDataException("Preview scenario is too large.");
        // A JSON literal null deserializes to null and is turned into an exception.
        var value=System.Text.Json.JsonSerializer.Deserialize<MobilePreviewScenario>(message,Json)??throw new System.IO.InvalidDataException("Preview scenario is missing.");
        value.EnsureValid();
        return value;
    }
    void EnsureValid()
    {
        var environment=Environment;
        // The null checks come first, and || short-circuits, so the later member accesses run only
        // once the nulls are ruled out. The viewport bounds are inclusive: a width of 4096 passes
        // and 4097 fails.
        bool invalidGeometry=environment?.Keyboard?.Rectangles is null || environment.SystemExclusions is null || environment.Interaction is null || environment.TextScaleToken is null || environment.Keyboard.Rectangles.Count>64 || environment.SystemExclusions.Count>64 || !System.Enum.IsDefined(NavigationBarPlacement) || !System.Enum.IsDefined(environment.Direction) || !System.Enum.IsDefined(environment.Keyboard.Classification)||environment.Viewport.Width is < 0 or > 4096||environment.Viewport.Height is < 0 or > 4096||environment.DisplayScale<=0;
        if(invalidGeometry)throw new System.IO.InvalidDataException("Preview scenario contains invalid geometry.");
        // A null device ends the check in the first Any, so the Distinct lookup never reads a null
        // entry. When Devices is null, the count comparison is null against null and counts as
        // equal. A DevicePresetId then only has to pass the format check, because the membership
        // test only fails when a list exists.
        bool invalidDevices=string.IsNullOrWhiteSpace(ProjectName)||ProjectName.Length>200||string.IsNullOrWhiteSpace(DeviceName)||DeviceName.Length>100||Devices?.Count>128||(Devices?.Any(device=>device is null||!MobilePreviewCommandWire.IsValidPresetId(device.PresetId)||string.IsNullOrWhiteSpace(device.DisplayName)||device.DisplayName.Length>100)==true)||Devices?.Select(device=>device.PresetId).Distinct(System.StringComparer.Ordinal).Count()!=Devices?.Count||(DevicePresetId is not null&&(!MobilePreviewCommandWire.IsValidPresetId(DevicePresetId)||Devices?.Any(device=>device.PresetId==DevicePresetId)==false));
        if(invalidDevices)throw new System.IO.InvalidDataException("Preview scenario contains invalid device details.");
        environment.EnsureValid();
    }
    /// <summary>
    /// MaxDepth 16 limits how deeply nested JSON may be, in both directions.
    /// </summary>
    static readonly System.Text.Json.JsonSerializerOptions Json=new(){MaxDepth=16};
}
public sealed record MobileControlIntrinsic(double Width,bool Visible,bool Interactive,bool FocusEligible=true,bool Expanded=true);
public sealed record MobileControlHeight(double AssignedWidth,double Height,bool FillRemainingHeight=false,double SectionHeaderHeight=0);
