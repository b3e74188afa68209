using Telsaren.Compiler;

namespace Telsaren.Studio.Models;

public enum ProjectType { Cli, Desktop, Web, Worker, Mobile }

public static class ProjectTypeExtensions
{
	public static CompilationTargetKind ToCompilationTargetKind(this ProjectType type) => type switch
	{
		ProjectType.Desktop => CompilationTargetKind.Desktop,
		ProjectType.Web => CompilationTargetKind.Web,
		ProjectType.Worker => CompilationTargetKind.Worker,
		ProjectType.Mobile => CompilationTargetKind.Mobile,
		_ => CompilationTargetKind.Cli
	};
}

public enum SourceScope { Application, Test }

/// <summary>One source file of a package, by its identity and its path relative to the solution folder.</summary>
public sealed record SolutionSource(Guid Id, SourceScope Scope, string RelativePath, string? Namespace = null);

public sealed class ProjectMetadata
{
	public string? RuntimeBackend { get; set; }
}

public sealed class BuildSettings
{
	public string? AppName { get; set; }
	public int MajorVersion { get; set; } = 1;
	public int MinorVersion { get; set; }
	public int PatchVersion { get; set; }
	public string CommandLineArgs { get; set; } = "";
	public List<string> TargetRids { get; set; } = [];
	public bool IncludeODBCSupport { get; set; }
	public bool IncludeVideoSupport { get; set; }
	public string? DefaultWindow { get; set; }
	public string? DefaultWebPage { get; set; }
	public List<string> WorkerProjectIds { get; set; } = [];
}

public sealed class TelsarenProject
{
	public required string Id { get; init; }
	public required string Name { get; init; }
	public ProjectType Type { get; init; }
	public ProjectMetadata Metadata { get; init; } = new();
	public BuildSettings BuildSettings { get; init; } = new();
	public byte[]? AppIconData { get; init; }
	public byte[]? MacDmgBackgroundData { get; init; }
	public IReadOnlyList<string> AppIcons { get; init; } = [];
	public List<SolutionSource> Sources { get; } = [];
}

public sealed class TelsarenSolution
{
	public required string FilePath { get; init; }
	public string? ActiveProjectName { get; init; }
	public string? ApplicationProjectId { get; init; }
	public List<TelsarenProject> Projects { get; } = [];
	/// <summary>Sources shared by every project; they are compiled in application scope.</summary>
	public List<SolutionSource> SharedSources { get; } = [];

	public string GetFullPath(SolutionSource source) =>
		Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FilePath))!, source.RelativePath));

	/// <summary>
	/// The shared sources and the project's application sources (with <see cref="CompilationTarget.Tests"/> also its
	/// test sources), in package order, with the text of each file that could be read.
	/// </summary>
	public CompilationSourceSet GetCompilationSourcesWithMap(TelsarenProject project,
		CompilationTarget target = CompilationTarget.Full, CompilationOptions? compilationOptions = null)
	{
		var files = SharedSources.Concat(project.Sources)
			.Where(source => source.Scope == SourceScope.Application || target == CompilationTarget.Tests)
			.Select(GetFullPath).ToList();
		var text = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (var file in files)
		{
			try
			{
				text[file] = File.ReadAllText(file);
			}
			catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
			{
				// An unreadable file stays out of the map; the compiler reports it.
			}
		}

		return new CompilationSourceSet(files, text, new Dictionary<string, List<NestedSourceSegment>>(), [], [], [], null);
	}
}

public enum SolutionAccess { ReadWrite, ReadOnly, Unreadable }

public enum SolutionIssueCategory { Access, Structure, Source }

public sealed record SolutionCompatibilityReason(string Document, SolutionIssueCategory Category, string Feature, string Message)
{
	public override string ToString() => $"{Document}: {Category} ({Feature}): {Message}";
}

/// <summary>Whether a solution can be saved without losing anything, and why not.</summary>
public sealed record SolutionCompatibility(SolutionAccess Access, IReadOnlyList<SolutionCompatibilityReason> Reasons)
{
	public bool CanWrite => Access == SolutionAccess.ReadWrite && Reasons.Count == 0;
}
