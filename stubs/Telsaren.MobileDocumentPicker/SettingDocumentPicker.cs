// Stand-in for the platform's document picker: the system file dialog that Avalonia's storage
// provider opens and in which a user picks files or a folder. It shows no dialog. It "picks" the
// paths that the setting TELSAREN_MOBILE_PICKED_FILES names (separated by the platform's path
// separator, ':' on Linux and macOS, ';' on Windows); an unset or empty setting is a cancelled pick.
// A single-file pick takes the first path. Only the members the mobile library calls do anything:
// CanOpen, CanPickFolder, the open pickers, and each item's Name, Path and Dispose.
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;

namespace Telsaren.MobileDocumentPicker;

public static class SettingDocumentPicker
{
    public const string Setting = "TELSAREN_MOBILE_PICKED_FILES";

    /// <summary>Every top level of the application gets the stand-in as its storage provider.</summary>
    public static AppBuilder UseSettingDocumentPicker(this AppBuilder builder) => builder.With<IStorageProviderFactory>(new Factory());

    private static string[] Picked() =>
        (Environment.GetEnvironmentVariable(Setting) ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    private sealed class Factory : IStorageProviderFactory
    {
        public IStorageProvider CreateProvider(TopLevel topLevel) => DispatchProxy.Create<IStorageProvider, Provider>();
    }

    // Avalonia's storage interfaces cannot be implemented at compile time, so runtime proxies do it.
    public class Provider : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "get_CanOpen" or "get_CanPickFolder" => true,
            "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(
                ((FilePickerOpenOptions)args![0]!).AllowMultiple ? [.. Picked().Select(Item<IStorageFile>)] : [.. Picked().Take(1).Select(Item<IStorageFile>)]),
            "OpenFolderPickerAsync" => Task.FromResult<IReadOnlyList<IStorageFolder>>([.. Picked().Take(1).Select(Item<IStorageFolder>)]),
            _ => throw new NotSupportedException($"The document picker stand-in has no {method.Name}."),
        };

        private static T Item<T>(string path) where T : class, IStorageItem
        {
            var item = DispatchProxy.Create<T, Item>();
            ((Item)(object)item).FullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
            return item;
        }
    }

    public class Item : DispatchProxy
    {
        internal string FullPath = "";

        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "get_Name" => Path.GetFileName(FullPath),
            "get_Path" => new Uri(FullPath),
            "Dispose" => null,
            _ => throw new NotSupportedException($"The document picker stand-in has no {method.Name}."),
        };
    }
}
