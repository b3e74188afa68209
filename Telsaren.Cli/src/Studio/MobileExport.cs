/*
 * Describes a mobile export: the request a workflow receives, the host readiness it found, and the
 * native export's outcome with the paths it produced. MobileExportWorkflowResult takes its success
 * and cancellation from the wrapped native result, so only MobileNativeExportResult decides them.
 */
using Telsaren.Compiler;
using Telsaren.Studio.Models;

namespace Telsaren.Studio.Services.MobileHost;

public enum MobileExportMethod { Publish, AdHoc, Development }

public enum MobileHostReadinessState { Ready, NotReady }

public sealed record MobileExportWorkflowRequest(TelsarenSolution Solution, TelsarenProject Project,
	MobileExportMethod Method, string Configuration, string OutputDirectory, bool IncludeDebugger,
	string? SigningIdentity, string? ProvisioningProfile);

/// <summary>Whether this machine can export an iOS app, what it found and what it still needs.</summary>
public sealed record MobileHostReadiness(MobileHostReadinessState State, IReadOnlyList<string> DiagnosticCodes,
	IReadOnlyList<string> RecoveryActions, IReadOnlyDictionary<string, string> DetectedValues,
	IReadOnlyDictionary<string, string> RequiredValues);

public sealed record MobileNativeExportResult(bool Succeeded, bool Cancelled, string? FailureCode, string? FailureMessage)
{
	public string? AppBundlePath { get; init; }
	public string? ArchivePath { get; init; }
	public string? IpaPath { get; init; }
	public string? SymbolsPath { get; init; }
	public string? Marker { get; init; }

	/// <summary>
	/// A cancelled result is neither a success nor a coded failure, and both failure fields stay
	/// null.
	/// </summary>
	public static MobileNativeExportResult WasCancelled() => new(false, true, null, null);
	public static MobileNativeExportResult Failed(string code, string message) => new(false, false, code, message);
}

public sealed record MobileExportWorkflowResult(MobileNativeExportResult Native, MobileHostReadiness? Readiness,
	IReadOnlyList<CompilationError> Diagnostics)
{
	public bool Succeeded => Native.Succeeded;
	public bool Cancelled => Native.Cancelled;

	/// <summary>
	/// This failure carries no readiness and an empty diagnostics list, so callers must allow
	/// Readiness to be null.
	/// </summary>
	public static MobileExportWorkflowResult Failed(string code, string message) =>
		new(MobileNativeExportResult.Failed(code, message), null, []);
}
