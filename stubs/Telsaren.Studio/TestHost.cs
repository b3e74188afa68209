// Stand-in for the test compilation service and the Telsaren Test Host. Tests are the Sub/Function methods whose
// names start with "Test" in the Classes of a project's test-scope sources. The host runs in this process and
// reads the test image: a test fails when a line of its body starts with `Fail` (the rest of the line is the
// message), otherwise it passes; `Print "text"` lines are its captured output.
using System.Diagnostics;
using Telsaren.CompiledRuntime;
using Telsaren.Compiler;
using Telsaren.Studio.Models;
using Telsaren.TestProtocol;

namespace Telsaren.Testing;

public sealed record TestManifest(IReadOnlyList<TestDescriptor> Tests);

public sealed record TestCompilationSnapshot(TelsarenProject Project, Programme? Programme, IReadOnlyList<CompilationError> Errors,
	TestManifest Manifest, IReadOnlyDictionary<string, IReadOnlyList<string>> TestBodies);

public sealed class TestCompilationService
{
	public TestCompilationSnapshot Compile(TelsarenSolution solution, TelsarenProject project)
	{
		var sources = solution.GetCompilationSourcesWithMap(project, CompilationTarget.Tests);
		var result = MultiFileCompiler.Compile(sources.Sources, sources.RawSourceByFile, sources.NestedSegments,
			sources.BuiltInApiCatalog, CompilationOptions.ReleaseBuild,
			sources.EventHandlerSources, sources.WebLayoutDiagnostics);
		var tests = new List<TestDescriptor>();
		var bodies = new Dictionary<string, IReadOnlyList<string>>();
		var testSources = project.Sources.Where(source => source.Scope == SourceScope.Test)
			.ToDictionary(solution.GetFullPath, source => source.Namespace);
		foreach (var declaration in result.Programme?.Declarations ?? [])
		{
			if (declaration.Kind != "Class" || !testSources.TryGetValue(declaration.File, out var ns))
			{
				continue;
			}

			foreach (var method in declaration.Methods.Where(m => m.Name.StartsWith("Test", StringComparison.OrdinalIgnoreCase)))
			{
				var id = $"{(ns is null ? "" : ns + ".")}{declaration.Name}.{method.Name}";
				tests.Add(new TestDescriptor(id, id, declaration.File, method.Line, method.Column));
				bodies[id] = method.Body;
			}
		}

		return new TestCompilationSnapshot(project, result.Programme, result.Errors, new TestManifest(tests), bodies);
	}
}

public sealed record TestHostProcessSpec(string FileName);

public static class TestHostLocator
{
	/// <summary>The stand-in host is this assembly; it is available when its file is there.</summary>
	public static bool TryLocate(out TestHostProcessSpec spec, out string message)
	{
		var location = typeof(TestHostBroker).Assembly.Location;
		spec = new TestHostProcessSpec(location);
		var available = File.Exists(location);
		message = available ? $"Telsaren Test Host: {location}" : "The Telsaren Test Host was not found.";
		return available;
	}
}

public sealed class TestHostBroker(TestHostProcessSpec spec)
{
	public TestHostProcessSpec Spec { get; } = spec;

	public async Task<TestRunSummary> RunAsync(TestSnapshotBundle snapshot, TestRunRequest request, CancellationToken cancellationToken)
	{
		snapshot.Keep = request.KeepTemp;
		var started = DateTimeOffset.UtcNow;
		var image = new Dictionary<string, List<string>>();
		List<string>? body = null;
		foreach (var line in await File.ReadAllLinesAsync(snapshot.ImagePath, cancellationToken).ConfigureAwait(false))
		{
			if (line.StartsWith("test "))
			{
				image[line[5..]] = body = [];
			}
			else
			{
				body?.Add(line.Trim());
			}
		}

		var results = new List<TestResult>();
		var missing = request.TestIds.Where(id => !image.ContainsKey(id)).ToList();
		if (missing.Count > 0)
		{
			return new TestRunSummary(Guid.NewGuid().ToString(), started, DateTimeOffset.UtcNow, results, [])
			{
				InfrastructureFailure = $"The test image does not hold {string.Join(", ", missing)}."
			};
		}

		foreach (var id in request.TestIds)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (request.FailFast && results.Any(r => r.Status != TestResultStatus.Passed))
			{
				results.Add(new TestResult(id, TestResultStatus.Skipped, TimeSpan.Zero, "Not run after an earlier failure (--fail-fast)."));
				continue;
			}

			var clock = Stopwatch.StartNew();
			var fail = image[id].FirstOrDefault(line => line.StartsWith("Fail", StringComparison.OrdinalIgnoreCase));
			var output = string.Join("\n", image[id].Where(line => line.StartsWith("Print ", StringComparison.OrdinalIgnoreCase))
				.Select(line => line[6..].Trim().Trim('"')));
			results.Add(new TestResult(id, fail is null ? TestResultStatus.Passed : TestResultStatus.Failed, clock.Elapsed,
				fail?[4..].Trim().Trim('"'), output.Length == 0 ? null : output));
		}

		return new TestRunSummary(Guid.NewGuid().ToString(), started, DateTimeOffset.UtcNow, results, []);
	}
}
