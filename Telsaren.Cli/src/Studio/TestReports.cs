/*
 * Selects tests by glob and reports a finished run in three forms: human text, a JSON document and
 * a JUnit XML file. Each reporter reads the same TestRunSummary and uses its Count method for the
 * per-status tallies. A status added to TestResultStatus therefore appears in the JSON counts at
 * once, but it must be mapped by hand in the text header and the XML switch.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Telsaren.CompiledRuntime;
using Telsaren.Studio.IO;
using Telsaren.TestProtocol;

namespace Telsaren.Testing;

public static class TestSelection
{
	/// <summary>The tests whose qualified name matches any glob (* any run, ? one character, ignoring case); all without globs.</summary>
	public static IReadOnlyList<TestDescriptor> Filter(IReadOnlyList<TestDescriptor> tests, IReadOnlyList<string> globs)
	{
		if (globs.Count == 0)
		{
			return tests;
		}

		// Escaping first keeps every other regex character literal, and only the escaped * and ?
		// then become wildcards. For example, "Math.*Add?" becomes ^Math\..*Add.$ and matches
		// "Math.Core.Adds".
		var patterns = globs.Select(glob => new Regex(
			"^" + Regex.Escape(glob.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)).ToArray();
		// Only whole names match, because of the anchors, and a test is listed once even if
		// several globs match it.
		return [.. tests.Where(test => patterns.Any(pattern => pattern.IsMatch(test.StableId)))];
	}
}

public static class TestResultRenderer
{
	public static void WriteHuman(TextWriter writer, string projectName, int total, TestRunSummary summary, bool verbose)
	{
		var seconds = (summary.FinishedAt - summary.StartedAt).TotalSeconds;
		// Timeout and cancelled results are missing from the header counts, but they still appear
		// in the list below because they are not passed. The total is the number of known tests,
		// while the result count is the number actually run.
		writer.WriteLine($"{projectName}: {summary.Count(TestResultStatus.Passed)} passed, " +
			$"{summary.Count(TestResultStatus.Failed)} failed, {summary.Count(TestResultStatus.Skipped)} skipped " +
			$"({summary.Results.Count} of {total} tests run) in {seconds:0.00}s");
		if (summary.InfrastructureFailure is not null)
		{
			writer.WriteLine($"  Test host failure: {summary.InfrastructureFailure}");
		}

		foreach (var result in summary.Results)
		{
			// Passed tests are listed only in verbose mode, and captured output is shown only in
			// verbose mode, whatever the status.
			if (result.Status != TestResultStatus.Passed || verbose)
			{
				var message = string.IsNullOrEmpty(result.Message) ? "" : $": {result.Message}";
				writer.WriteLine($"  {result.Status.ToString().ToUpperInvariant()} {result.StableId}{message}");
			}

			if (verbose && !string.IsNullOrEmpty(result.Output))
			{
				foreach (var line in result.Output.Split('\n'))
				{
					writer.WriteLine($"    | {line.TrimEnd('\r')}");
				}
			}
		}
	}
}

public static class TestResultDocumentWriter
{
	/// <summary>Writes one project's run as a versioned JSON document.</summary>
	public static void Write(TextWriter writer, TestSnapshotBundle bundle, TestRunSummary summary, int total, int selected)
	{
		// The counts object has an entry for every status, zero included, with camel-case keys
		// such as "timeout".
		writer.Write(JsonSerializer.Serialize(new
		{
			schemaVersion = 1,
			state = "completed",
			project = new { id = bundle.ProjectId, name = bundle.ProjectName },
			backend = bundle.Backend == OperationBackend.CSharp ? "csharp" : "vm",
			runId = summary.RunId,
			startedAt = summary.StartedAt,
			finishedAt = summary.FinishedAt,
			testCount = total,
			selectedCount = selected,
			succeeded = summary.Succeeded,
			infrastructureFailure = summary.InfrastructureFailure,
			counts = Enum.GetValues<TestResultStatus>().ToDictionary(
				status => JsonNamingPolicy.CamelCase.ConvertName(status.ToString()), summary.Count),
			results = summary.Results.Select(result => new
			{
				stableId = result.StableId,
				status = JsonNamingPolicy.CamelCase.ConvertName(result.Status.ToString()),
				durationMs = result.Duration.TotalMilliseconds,
				message = result.Message,
				output = result.Output
			})
		}, new JsonSerializerOptions { WriteIndented = true }));
	}
}

public static class JUnitTestResultWriter
{
	/// <summary>Writes a JUnit-style XML report for one project, replacing the file in one step.</summary>
	public static Task WriteAtomicAsync(string path, string projectName, TestRunSummary summary,
		CancellationToken cancellationToken)
	{
		static string Seconds(TimeSpan value) => value.TotalSeconds.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
		// Timeout and Cancelled count as JUnit errors and Failed counts as failures, matching the
		// per-case elements built below.
		var suite = new XElement("testsuite",
			new XAttribute("name", projectName),
			new XAttribute("tests", summary.Results.Count),
			new XAttribute("failures", summary.Count(TestResultStatus.Failed)),
			new XAttribute("errors", summary.Count(TestResultStatus.Timeout) + summary.Count(TestResultStatus.Cancelled)),
			new XAttribute("skipped", summary.Count(TestResultStatus.Skipped)),
			new XAttribute("time", Seconds(summary.FinishedAt - summary.StartedAt)),
			new XAttribute("timestamp", summary.StartedAt.ToString("o")),
			summary.Results.Select(result =>
			{
				// The last dot splits class from method, so "A.B.Test" gives class "A.B" and name
				// "Test". An id with no dot uses the project name as its class.
				var dot = result.StableId.LastIndexOf('.');
				var testCase = new XElement("testcase",
					new XAttribute("classname", dot < 0 ? projectName : result.StableId[..dot]),
					new XAttribute("name", dot < 0 ? result.StableId : result.StableId[(dot + 1)..]),
					new XAttribute("time", Seconds(result.Duration)));
				var outcome = result.Status switch
				{
					TestResultStatus.Failed => new XElement("failure"),
					TestResultStatus.Timeout or TestResultStatus.Cancelled => new XElement("error",
						new XAttribute("type", result.Status.ToString())),
					TestResultStatus.Skipped => new XElement("skipped"),
					_ => null
				};
				// Passed results get no outcome element, and a missing message falls back to the
				// status name.
				if (outcome is not null)
				{
					outcome.Add(new XAttribute("message", result.Message ?? result.Status.ToString()));
					testCase.Add(outcome);
				}

				if (!string.IsNullOrEmpty(result.Output))
				{
					testCase.Add(new XElement("system-out", result.Output));
				}

				return testCase;
			}));
		if (summary.InfrastructureFailure is not null)
		{
			suite.Add(new XElement("system-err", summary.InfrastructureFailure));
		}

		var document = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("testsuites", suite));
		// The declaration is written by hand because XDocument.ToString omits it.
		return AtomicFile.WriteAllTextAsync(path, $"{document.Declaration}\n{document}\n", cancellationToken);
	}
}
