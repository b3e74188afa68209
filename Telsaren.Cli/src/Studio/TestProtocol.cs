/*
 * Describes the tests the host discovers, a request to run some of them, and the per-test results
 * and run summary the host returns.
 */
namespace Telsaren.TestProtocol;

public enum TestResultStatus { Passed, Failed, Skipped, Timeout, Cancelled }

/// <summary>A discovered test; <paramref name="StableId"/> is its qualified name, QualifiedClass.TestMethod.</summary>
public sealed record TestDescriptor(string StableId, string DisplayName, string SourcePath, int Line, int Column);

public sealed record TestRunRequest(IReadOnlyList<string> TestIds, TimeSpan? Timeout, bool FailFast, bool KeepTemp);

public sealed record TestResult(string StableId, TestResultStatus Status, TimeSpan Duration, string? Message = null,
	string? Output = null);

public sealed record TestRunSummary(string RunId, DateTimeOffset StartedAt, DateTimeOffset FinishedAt,
	IReadOnlyList<TestResult> Results, IReadOnlyList<string> HostMessages)
{
	/// <summary>Set when the host could not run the tests at all.</summary>
	public string? InfrastructureFailure { get; init; }

	/// <summary>
	/// Skipped tests do not fail a run, but any failure, timeout or cancellation does. An
	/// infrastructure failure also fails the run even when every result passed, and an empty result
	/// list with no failure counts as success.
	/// </summary>
	public bool Succeeded => InfrastructureFailure is null &&
		Results.All(result => result.Status is TestResultStatus.Passed or TestResultStatus.Skipped);

	public int Count(TestResultStatus status) => Results.Count(result => result.Status == status);
}
