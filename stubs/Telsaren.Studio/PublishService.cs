// Stand-in for the Studio's publishing engine. It runs no platform toolchain (no MSIX, AppImage, disk image,
// signing or notarisation): it copies the request's sources and resources into the RID's output folder and
// reports that folder as the one artifact.
using Telsaren.Studio.Services.Licensing;

namespace Telsaren.Studio.Services;

public sealed class PublishService
{
	public async Task<PublishResult> PublishAsync(PublishRequest request, LicensedFeatureAuthorisation authorisation,
		CancellationToken cancellationToken, IProgress<string>? progress)
	{
		var root = Path.GetFullPath(request.OutputDirectory);
		var files = request.Sources.Select(source => new DeploymentResource(Path.Combine("app", Path.GetFileName(source)), source))
			.Concat(request.Resources).ToList();
		foreach (var file in files)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var target = Path.Combine(root, file.RelativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(target)!);
			await using var source = File.OpenRead(file.SourcePath);
			await using var copy = File.Create(target);
			await source.CopyToAsync(copy, cancellationToken).ConfigureAwait(false);
		}

		progress?.Report($"Copied {files.Count} files to {root}.");
		return new PublishResult(true, root, [], [new PublishArtifact("Folder", root, request.Rid, request.BuildSettings.AppName ?? "")], null);
	}
}
