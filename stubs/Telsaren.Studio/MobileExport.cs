// Stand-ins for the mobile export workflow and the readiness coordinator of the Mac that would run Xcode. They
// never export an app: the coordinator reports what this machine lacks, and the workflow stops with that.
using System.Runtime.InteropServices;
using Telsaren.Studio.Services.Licensing;

namespace Telsaren.Studio.Services.MobileHost;

public sealed class MobileHostReadinessCoordinator : IDisposable
{
	public MobileHostReadiness Assess()
	{
		var detected = new Dictionary<string, string> { ["os"] = RuntimeInformation.OSDescription };
		var required = new Dictionary<string, string> { ["os"] = "macOS", ["xcodebuild"] = "/usr/bin/xcodebuild" };
		var codes = new List<string>();
		if (!OperatingSystem.IsMacOS())
		{
			codes.Add("mob.host.macos.required");
		}

		if (!File.Exists(required["xcodebuild"]))
		{
			codes.Add("mob.host.xcode.missing");
		}

		codes.Add("mob.host.export.unavailable");
		return new MobileHostReadiness(MobileHostReadinessState.NotReady, codes,
			["Export iOS apps from Telsaren Studio on a Mac with Xcode."], detected, required);
	}

	public void Dispose()
	{
	}
}

public sealed class MobileExportWorkflow(MobileHostReadinessCoordinator host)
{
	public Task<MobileExportWorkflowResult> ExportAsync(MobileExportWorkflowRequest request, LicensedFeatureAuthorisation authorisation,
		CancellationToken cancellationToken, IProgress<string>? progress)
	{
		cancellationToken.ThrowIfCancellationRequested();
		progress?.Report($"Checking this machine for a {request.Method} export of {request.Project.Name}...");
		var readiness = host.Assess();
		return Task.FromResult(new MobileExportWorkflowResult(
			MobileNativeExportResult.Failed(readiness.DiagnosticCodes[0], "This machine cannot export iOS apps."), readiness, []));
	}
}
