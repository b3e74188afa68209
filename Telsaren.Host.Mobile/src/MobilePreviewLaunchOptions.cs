/*
 * Turns the Mobile Preview's command line, data root and reset setting into storage paths and
 * launch flags. Any unknown argument, or an option missing its value, throws ArgumentException.
 */
using Telsaren.VM.Hosting;

namespace Telsaren.Host.Mobile;

/// <summary>
/// The Mobile Preview's launch: <c>[--resources &lt;folder&gt;] [--scenario-stdin] [--debug-pipe &lt;name&gt;]</c>.
/// The resources folder holds <c>mobile-manifest.json</c> and <c>app.objoc</c> (default
/// <c>&lt;base&gt;/Resources</c>); the data root (TELSAREN_MOBILE_PREVIEW_DATA, default
/// <c>&lt;base&gt;/Data</c>) holds the Documents, ApplicationData and Temporary folders.
/// </summary>
internal sealed record MobilePreviewLaunchOptions(MobileStoragePaths Paths, bool ScenarioStandardInput, bool ResetData, string? DebugPipe)
{
    public static MobilePreviewLaunchOptions Parse(IReadOnlyList<string> args, string? dataRoot, string baseDirectory, bool reset)
    {
        string? resources = null, debugPipe = null;
        bool scenario = false;
        // Each option may be repeated, and the last value given wins.
        for (int i = 0; i < args.Count; i++)
        {
            switch (args[i])
            {
                case "--resources": resources = Value(args, ref i); break;
                case "--debug-pipe": debugPipe = Value(args, ref i); break;
                case "--scenario-stdin": scenario = true; break;
                // Positional arguments are rejected here too.
                default: throw new ArgumentException($"Unknown argument '{args[i]}'.");
            }
        }
        // A relative data root, like a relative --resources folder below, becomes absolute against
        // the current directory, not the base folder.
        string data = Path.GetFullPath(String.IsNullOrWhiteSpace(dataRoot) ? Path.Combine(baseDirectory, "Data") : dataRoot);
        var paths = new MobileStoragePaths(Path.Combine(data, "Documents"), Path.Combine(data, "ApplicationData"), Path.Combine(data, "Temporary"),
            Path.GetFullPath(resources ?? Path.Combine(baseDirectory, "Resources")));
        return new(paths, scenario, reset, debugPipe);
    }

    /// <summary>
    /// Advances i past the value, so the loop skips it. "--resources" as the last argument, or
    /// followed by a blank value, throws.
    /// </summary>
    private static string Value(IReadOnlyList<string> args, ref int i) =>
        ++i < args.Count && !String.IsNullOrWhiteSpace(args[i]) ? args[i] : throw new ArgumentException($"Option {args[i - 1]} requires a value.");
}
