// Stand-ins for the Studio's deployment builders: the web canvas client compiler, the worker graph, the web
// installation, project assets and plug-ins. They build no runnable web client or worker: they gather the
// files a package would carry from the solution model and report what is missing.
using Telsaren.Compiler;
using Telsaren.Studio.Models;

namespace Telsaren.Studio.Services;

public sealed record WebClientCompilation(bool Success, IReadOnlyList<CompilationError> Errors, byte[]? Image);

public sealed record WorkerGraph(bool Success, IReadOnlyList<CompilationError> Errors, IReadOnlyList<CompilationError> Warnings,
	IReadOnlyList<DeploymentResource> Resources);

public sealed record WebInstallationDeployment(string ProjectName);

public sealed record WebInstallation(WebInstallationDeployment Deployment);

public sealed record WebDeploymentInput(string? LayoutManifest, string ProjectName, IReadOnlyList<string> ResourcePaths,
	byte[]? ClientImage, IReadOnlyList<DeploymentResource> ImageAssets, WebInstallationDeployment? Installation);

public static class WebCanvasClientCompiler
{
	/// <summary>The client image is the project's application sources joined; a project without sources fails.</summary>
	public static WebClientCompilation Compile(TelsarenSolution solution, TelsarenProject project)
	{
		var files = project.Sources.Where(s => s.Scope == SourceScope.Application).Select(solution.GetFullPath).Where(File.Exists).ToList();
		return files.Count == 0
			? new(false, [new CompilationError("Web client", $"Web project '{project.Name}' has no application sources.", "", 0, 0)], null)
			: new(true, [], [.. files.SelectMany(File.ReadAllBytes)]);
	}
}

public static class WorkerDeploymentBuilder
{
	/// <summary>Each worker the project names must be a Worker project of the solution; each becomes a resource.</summary>
	public static WorkerGraph Build(TelsarenSolution solution, TelsarenProject project, CompilationTargetOS? targetOS = null,
		string? rid = null)
	{
		var errors = new List<CompilationError>();
		var resources = new List<DeploymentResource>();
		foreach (var id in project.BuildSettings.WorkerProjectIds)
		{
			var worker = solution.Projects.FirstOrDefault(p => p.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
			if (worker is not { Type: ProjectType.Worker })
			{
				errors.Add(new CompilationError("Workers", $"'{project.Name}' names worker `{id}`, which is not a Worker project.", "", 0, 0));
				continue;
			}

			resources.AddRange(worker.Sources.Select(source =>
				new DeploymentResource($"workers/{worker.Name}/{Path.GetFileName(source.RelativePath)}", solution.GetFullPath(source))));
		}

		return new WorkerGraph(errors.Count == 0, errors, [], resources);
	}
}

public static class WebInstallationDeploymentBuilder
{
	public static WebInstallation? TryBuild(TelsarenProject project) =>
		project.Type == ProjectType.Web
			? new WebInstallation(new WebInstallationDeployment(project.Name))
			: null;
}

public static class ProjectAssetDeployment
{
	/// <summary>The files of the project's "Assets" folder beside the solution, under assets/.</summary>
	public static List<DeploymentResource> CollectResources(TelsarenSolution solution, TelsarenProject project, WebInstallation? web) =>
		[.. Assets(solution, project, "*")];

	public static IReadOnlyList<DeploymentResource> CollectWebImageAssets(TelsarenSolution solution, TelsarenProject project) =>
		[.. Assets(solution, project, "*.png"), .. Assets(solution, project, "*.svg")];

	private static IEnumerable<DeploymentResource> Assets(TelsarenSolution solution, TelsarenProject project, string pattern)
	{
		var folder = Path.Combine(Path.GetDirectoryName(solution.FilePath)!, project.Name, "Assets");
		return Directory.Exists(folder)
			? Directory.GetFiles(folder, pattern).Select(file => new DeploymentResource($"assets/{Path.GetFileName(file)}", file))
			: [];
	}
}

public static class PluginDeploymentBuilder
{
	/// <summary>The plug-in libraries in the solution's Plugins/&lt;rid&gt; folder, under plugins/.</summary>
	public static IEnumerable<DeploymentResource> BuildResources(TelsarenSolution solution, TelsarenProject project, string rid)
	{
		var folder = Path.Combine(Path.GetDirectoryName(solution.FilePath)!, "Plugins", rid);
		return Directory.Exists(folder)
			? Directory.GetFiles(folder).Select(file => new DeploymentResource($"plugins/{Path.GetFileName(file)}", file))
			: [];
	}
}

public static class WebDeploymentInputFactory
{
	public static WebDeploymentInput Create(string? layoutManifest, TelsarenProject project, string[] resourcePaths,
		WebClientCompilation? client, IReadOnlyList<DeploymentResource> imageAssets, WebInstallationDeployment? webInstallation = null) =>
		new(layoutManifest, project.Name, resourcePaths, client?.Image, imageAssets, webInstallation);
}
