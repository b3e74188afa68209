/*
 * Gathers what building and publishing need to know about this tool and its targets: its version,
 * the local OS, output folder names for runtime identifiers, where outputs go, and where host
 * projects or bundled hosts live. A PublishRequest carries the sources and settings into a
 * publish, which returns a PublishResult with its errors, its artifacts and, on failure, the stage
 * that failed. Host lookups either search upward from the tool's folder for a source checkout or
 * look in the hosts folder installed beside it. Each lookup returns null when nothing is found.
 */
using System.Reflection;
using Telsaren.Compiler;
using Telsaren.Studio.Models;

namespace Telsaren.Studio.Services;

/// <summary>
/// Version is computed once. It falls back from the informational version to the assembly version
/// and then to "0.0.0", and it is cut at the first '+', so "1.2.3+abc" gives "1.2.3".
/// </summary>
public static class StudioBuildInfo
{
	/// <summary>The informational version of this build, without source-control metadata.</summary>
	public static string Version { get; } =
		(typeof(StudioBuildInfo).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
			?? typeof(StudioBuildInfo).Assembly.GetName().Version?.ToString() ?? "0.0.0").Split('+')[0];
}

public static class BuildTargetInfo
{
	/// <summary>
	/// Any OS that is neither Windows nor macOS is treated as Linux.
	/// </summary>
	public static CompilationTargetOS GetLocalTargetOS() =>
		OperatingSystem.IsWindows() ? CompilationTargetOS.Windows
		: OperatingSystem.IsMacOS() ? CompilationTargetOS.MacOS
		: CompilationTargetOS.Linux;

	/// <summary>The folder a RID's output goes to, e.g. "linux-x64" gives "Linux x64".</summary>
	public static string GetOutputFolderName(string rid)
	{
		var dash = rid.IndexOf('-');
		// A RID without a dash is all OS with an empty architecture, while "osx-arm64" splits at
		// its first dash into "osx" and "arm64".
		var (os, architecture) = dash < 0 ? (rid, "") : (rid[..dash], rid[(dash + 1)..]);
		// Matching ignores case, and an unknown OS part is kept as written, so "freebsd-x64" gives
		// "freebsd x64".
		var osName = os.ToLowerInvariant() switch
		{
			"win" => "Windows",
			"osx" => "macOS",
			"linux" => "Linux",
			"ios" => "iOS",
			"iossimulator" => "iOS Simulator",
			_ => os
		};
		return architecture.Length == 0 ? osName : $"{osName} {architecture}";
	}
}

public enum PublishStage { Compile, Publish }

public enum WindowsPublishFormat { Msix, File, Zip }

public enum LinuxPublishFormat { AppImage, Portable }

public enum AppImageSignature { Embedded, Detached }

/// <summary>A file that goes into a package, at a path relative to the package root.</summary>
public sealed record DeploymentResource(string RelativePath, string SourcePath);

public sealed record PublishRequest(
	IReadOnlyList<string> Sources,
	BuildSettings BuildSettings,
	ProjectMetadata Metadata,
	string OutputDirectory,
	string RuntimeProjectPath,
	string Rid,
	byte[]? AppIconData,
	IReadOnlyList<DeploymentResource> Resources,
	bool IsPublish,
	string SolutionPath,
	byte[]? MacDmgBackgroundData,
	WindowsPublishFormat WindowsFormat,
	LinuxPublishFormat LinuxFormat,
	IReadOnlyList<string> EventHandlerSources,
	IReadOnlyList<string> BuiltInApiCatalog,
	IReadOnlyList<CompilationError> WebLayoutDiagnostics,
	CompilationTargetKind Target,
	WebDeploymentInput? Deployment = null,
	byte[]? WebImage = null,
	IReadOnlyDictionary<string, string>? WebSettings = null,
	IReadOnlyList<string>? AppIcons = null);

public sealed record PublishArtifact(string Kind, string Path, string Rid, string DisplayName)
{
	public bool IsSigned { get; init; }
	public bool HasAdHocExecutableSignature { get; init; }
	public bool IsNotarized { get; init; }
	public bool IsStapled { get; init; }
	public AppImageSignature? AppImageSignature { get; init; }
	public string? SignatureFileName { get; init; }
	public IReadOnlyList<string> VerifiedChecks { get; init; } = [];
	public IReadOnlyList<string> Notes { get; init; } = [];
}

public sealed record PublishResult(bool Success, string PrimaryArtifactPath, IReadOnlyList<CompilationError> Errors,
	IReadOnlyList<PublishArtifact> Artifacts, PublishStage? FailedStage);

public static class PublishOutputPathResolver
{
	/// <summary>"Builds/&lt;project&gt;" or "Publish/&lt;project&gt;" beside the solution file.</summary>
	public static string GetBaseOutputDirectory(string solutionPath, string projectName, bool isPublish) =>
		Path.Combine(Path.GetDirectoryName(Path.GetFullPath(solutionPath))!, isPublish ? "Publish" : "Builds", projectName);
}

public sealed record PublishTargetSelection(IReadOnlyList<string> ConfiguredRids)
{
	/// <summary>
	/// Duplicate RIDs that differ only in case collapse to one entry.
	/// </summary>
	public static PublishTargetSelection FromProject(TelsarenProject project) =>
		new([.. project.BuildSettings.TargetRids.Distinct(StringComparer.OrdinalIgnoreCase)]);
}

public static class HostProjectLocator
{
	/// <summary>The desktop host project of a source checkout that holds this tool, looking up from its folder.</summary>
	public static string? FindDesktopHostProjectPath()
	{
		// The walk goes from the tool's base folder up to the file system root, so the nearest
		// checkout wins.
		for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder is not null; folder = folder.Parent)
		{
			var candidate = Path.Combine(folder.FullName, "Telsaren.Host.Desktop", "Telsaren.Host.Desktop.csproj");
			if (File.Exists(candidate))
			{
				return candidate;
			}
		}

		return null;
	}
}

public sealed record BundledHost(string DirectoryPath);

/// <summary>The runtime hosts installed with this tool, in hosts/&lt;host&gt;/&lt;rid&gt; beside it.</summary>
public static class BundledHostLocator
{
	public static BundledHost? FindDesktopHost(string rid) => Find("Telsaren.Host.Desktop", rid);
	public static BundledHost? FindWebHost(string rid) => Find("Telsaren.Host.Web", rid);
	public static BundledHost? FindCliHost(string rid) => Find("Telsaren.Host.CLI", rid);

	/// <summary>
	/// A host counts as present for a RID only if its folder exists; nothing inside the folder is
	/// checked.
	/// </summary>
	private static BundledHost? Find(string name, string rid)
	{
		var folder = Path.Combine(AppContext.BaseDirectory, "hosts", name, rid);
		return Directory.Exists(folder) ? new BundledHost(folder) : null;
	}
}
