/*
 * Implements the command-line front end: RunAsync reads the first argument as a command and hands
 * the remaining arguments to a handler. Each handler parses them with ParsedArgs and reports
 * either as text or, with --json, as one indented JSON document on Output. Diagnostics, progress
 * and notes go to ErrorOutput. Check, build and publish first obtain a license scope and always
 * release any temporary activation in a finally block; test, validate and source-undo need no
 * license. Services, the input and output streams, the test host and the publish runners are held
 * in settable static properties that every handler reads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using Telsaren.CompiledRuntime;
using Telsaren.Compiler;
using Telsaren.DebugProtocol;
using Telsaren.Studio.IO;
using Telsaren.Studio.Models;
using Telsaren.Studio.Services;
using Telsaren.Studio.Services.Licensing;
using Telsaren.Studio.Services.MobileHost;
using Telsaren.Testing;
using Telsaren.TestProtocol;
using Telsaren.VM;

/// <summary>
/// Provides command-line project checking, compilation, testing and packaging without requiring the Studio UI.
/// </summary>
internal static partial class TelsarenCli
{
	/// <summary>
	/// PrintLicenseFailure falls back to this text when neither a result error nor the state's
	/// failure reason is available.
	/// </summary>
	private const string CommandLineLicenseRequiredMessage =
		"A valid Telsaren Studio license is required to use Telsaren command-line tools.";

	/// <summary>
	/// Called once per license subcommand and once per licensed check, build or publish, so each
	/// invocation works with its own service instance.
	/// </summary>
	internal static Func<ILicenseService> LicenseServiceFactory { get; set; } = () => new LicenseService();

	/// <summary>
	/// RunPackageAsync calls this once per runtime identifier, in order, and stops at the first
	/// result that is not successful.
	/// </summary>
	internal static Func<PublishRequest, LicensedFeatureAuthorisation, CancellationToken, IProgress<string>?, Task<PublishResult>>
		PublishRequestRunner { get; set; } = (request, authorisation, ct, progress) =>
		new PublishService().PublishAsync(request, authorisation, ct, progress);

	/// <summary>
	/// Maps a project type and RID to a host project directory; a null result makes RunPackageAsync
	/// record a "Cannot locate … runtime" error for that RID and stop.
	/// </summary>
	internal static Func<ProjectType, string, string?> PublishHostProjectPathResolver { get; set; } =
		ResolvePublishHostProjectPath;

	/// <summary>
	/// The readiness coordinator is created for each export and, being declared with using inside
	/// the async lambda, is disposed only after ExportAsync has completed.
	/// </summary>
	internal static Func<MobileExportWorkflowRequest, LicensedFeatureAuthorisation, CancellationToken,
		IProgress<string>?, Task<MobileExportWorkflowResult>> MobileExportRequestRunner { get; set; } =
		static async (request, authorisation, ct, progress) =>
		{
			using var host = new MobileHostReadinessCoordinator();
			return await new MobileExportWorkflow(host)
				.ExportAsync(request, authorisation, ct, progress).ConfigureAwait(false);
		};

	/// <summary>
	/// Input is read only for --key-stdin style license keys. Output carries results and JSON,
	/// while ErrorOutput carries progress, backend log lines, notes and diagnostics, so stdout
	/// stays parseable in JSON mode.
	/// </summary>
	internal static TextReader Input { get; set; } = Console.In;
	internal static TextWriter Output { get; set; } = Console.Out;
	internal static TextWriter ErrorOutput { get; set; } = Console.Error;
	/// <summary>
	/// Packs TryLocate's out parameters into a tuple; when Available is false RunTestAsync reports
	/// Message and exits with 4 without running any test.
	/// </summary>
	internal static Func<(bool Available, TestHostProcessSpec Spec, string Message)> TestHostResolver { get; set; } = () =>
	{
		var available = TestHostLocator.TryLocate(out var spec, out var message);
		return (available, spec, message);
	};

	/// <summary>
	/// Runs the selected tests of one project against a host process; RunTestAsync skips it for
	/// projects whose selection is empty.
	/// </summary>
	internal static Func<TestHostProcessSpec, TestSnapshotBundle, TestRunRequest, CancellationToken,
		Task<TestRunSummary>> TestRunExecutor { get; set; } =
		(spec, snapshot, request, ct) => new TestHostBroker(spec).RunAsync(snapshot, request, ct);
	/// <summary>
	/// One shared options instance, so every JSON document is written indented in the same way.
	/// </summary>
	private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

	/// <summary>
	/// Turns the resolver's ArgumentException into a usage error. The exit code defaults to 1, and
	/// the test command passes 2 so backend mistakes match its usage-error code.
	/// </summary>
	private static RuntimeBackendSelection ResolveBackend(TelsarenProject project, ParsedArgs parsed, int exitCode = 1)
	{
		try
		{
			return RuntimeBackendResolver.Resolve(project.Type, project.Metadata.RuntimeBackend, parsed.Get("backend"));
		}
		catch (ArgumentException ex)
		{
			throw new CliUsageException(ex.Message, exitCode);
		}
	}

	/// <summary>
	/// Names are matched case-insensitively with short aliases, e.g. "OSX" gives MacOS and "win"
	/// gives Windows. No value means the OS this tool is running on, and any other value is a usage
	/// error with code 1.
	/// </summary>
	private static CompilationTargetOS ResolveCheckTargetOS(ParsedArgs parsed)
	{
		var value = parsed.Get("target-os");
		if (string.IsNullOrWhiteSpace(value))
		{
			return BuildTargetInfo.GetLocalTargetOS();
		}

		if (value.Equals("windows", StringComparison.OrdinalIgnoreCase) ||
			value.Equals("win", StringComparison.OrdinalIgnoreCase))
		{
			return CompilationTargetOS.Windows;
		}

		if (value.Equals("macos", StringComparison.OrdinalIgnoreCase) ||
			value.Equals("mac", StringComparison.OrdinalIgnoreCase) ||
			value.Equals("osx", StringComparison.OrdinalIgnoreCase))
		{
			return CompilationTargetOS.MacOS;
		}

		if (value.Equals("linux", StringComparison.OrdinalIgnoreCase))
		{
			return CompilationTargetOS.Linux;
		}

		throw new CliUsageException("--target-os must be windows, macos, or linux.", 1);
	}

	/// <summary>Runs a command-line task and returns a process exit code.</summary>
	public static async Task<int> RunAsync(string[] args)
	{
		// With no arguments, help is printed but the exit code is 1, treating it as a usage error.
		if (args.Length == 0)
		{
			PrintHelp();
			return 1;
		}

		// "-h" and "--help" print general help with exit 0. The bare word "help" is excluded here
		// so it reaches the switch and can take a topic, as in "help test".
		if (IsHelp(args[0]) && !args[0].Equals("help", StringComparison.OrdinalIgnoreCase))
		{
			PrintHelp();
			return 0;
		}

		try
		{
			// Only the first argument is lower-cased to choose the command; the rest pass through
			// unchanged, so option values and paths keep their case.
			return args[0].ToLowerInvariant() switch
			{
				"--version" or "version" => PrintVersion(),
				"help" => PrintHelpCommand([.. args.Skip(1)]),
				"license" => await RunLicenseAsync([.. args.Skip(1)]).ConfigureAwait(false),
				"check" => await RunCheckAsync([.. args.Skip(1)]).ConfigureAwait(false),
				"validate" => RunValidate([.. args.Skip(1)]),
				"source-add" => RunSourceAdd([.. args.Skip(1)]),
				"source-undo" => RunSourceUndo([.. args.Skip(1)]),
				"test" => await RunTestAsync([.. args.Skip(1)]).ConfigureAwait(false),
				"build" => await RunPackageAsync([.. args.Skip(1)], isPublish: false).ConfigureAwait(false),
				"publish" => await RunPackageAsync([.. args.Skip(1)], isPublish: true).ConfigureAwait(false),
				_ => Error($"Unknown command `{args[0]}`.", 1)
			};
		}
		catch (CliUsageException ex)
		{
			// Usage errors carry their own exit code, such as 2 from the test command.
			// Cancellation and every other exception are reported by message alone with exit code
			// 1.
			return Error(ex.Message, ex.ExitCode);
		}
		catch (OperationCanceledException)
		{
			return Error("Operation cancelled.");
		}
		catch (Exception ex)
		{
			return Error(ex.Message);
		}
	}

	private static int PrintVersion()
	{
		Output.WriteLine($"telsaren {StudioBuildInfo.Version}");
		return 0;
	}

	/// <summary>
	/// Topic names are case-insensitive; an unknown topic is written to the error stream and
	/// returns 1.
	/// </summary>
	private static int PrintHelpCommand(string[] args)
	{
		if (args.Length == 0)
		{
			PrintHelp();
			return 0;
		}

		return args[0].ToLowerInvariant() switch
		{
			"license" => PrintLicenseHelp(),
			"check" => PrintCheckHelp(),
			"validate" => PrintValidateHelp(),
			"source-add" => PrintSourceAddHelp(),
			"source-undo" => PrintSourceUndoHelp(),
			"test" => PrintTestHelp(),
			"build" => PrintPackageHelp("build"),
			"publish" => PrintPackageHelp("publish"),
			_ => Error($"Unknown help topic `{args[0]}`.", 1)
		};
	}

	/// <summary>
	/// Like the other handlers, an empty argument list or a help word prints usage and exits 0,
	/// before any license service is created.
	/// </summary>
	private static async Task<int> RunLicenseAsync(string[] args)
	{
		if (args.Length == 0 || IsHelp(args[0]))
		{
			return PrintLicenseHelp();
		}

		var service = LicenseServiceFactory();
		var subcommand = args[0].ToLowerInvariant();
		// Options follow the subcommand, so in "license status --json" only "--json" is parsed.
		var parsed = ParsedArgs.Parse(args.Skip(1).ToArray());

		switch (subcommand)
		{
			case "status":
			{
				// The --force flag is passed straight to validation. The exit code then follows
				// CanUseLicensedFeatures: 0 when usable, 1 otherwise.
				var result = await service.ValidateAsync(parsed.HasFlag("force")).ConfigureAwait(false);
				return PrintLicenseState(result.State, parsed.HasFlag("json"));
			}
			case "activate":
			{
				var key = await ReadLicenseKeyAsync(parsed).ConfigureAwait(false);
				var result = await service.ActivateAsync(key).ConfigureAwait(false);
				if (!result.Success)
				{
					// The service's error text is preferred, then the state's failure reason, then
					// the generic message inside PrintLicenseFailure.
					return PrintLicenseFailure(result.State, result.Error ?? result.State.FailureReason, parsed.HasFlag("json"));
				}
				return PrintLicenseState(result.State, parsed.HasFlag("json"));
			}
			case "deactivate":
			{
				var result = await service.DeactivateAsync().ConfigureAwait(false);
				if (!result.Success)
				{
					return PrintLicenseFailure(result.State, result.Error ?? result.State.FailureReason, parsed.HasFlag("json"));
				}
				// The printer's return value depends on whether features are still usable, so it
				// is discarded and a successful deactivation always exits 0.
				PrintLicenseState(result.State, parsed.HasFlag("json"));
				return 0;
			}
			default:
				// An unrecognised subcommand uses the default exit code 1.
				return Error($"Unknown license command `{subcommand}`.");
		}
	}

	/// <summary>Compiles a solution project and reports its diagnostics without producing build artifacts.</summary>
	private static async Task<int> RunCheckAsync(string[] args)
	{
		if (args.Length > 0 && IsHelp(args[0]))
		{
			return PrintCheckHelp();
		}

		// The first operand is taken as the solution path and further operands are ignored, unlike
		// validate and test, which demand exactly one.
		var parsed = ParsedArgs.Parse(args);
		var solutionPath = parsed.RequireOperand("check requires a solution path.");
		// The target OS is resolved before licensing, so a bad --target-os fails without touching
		// the license service.
		var checkTargetOS = ResolveCheckTargetOS(parsed);
		// Licensing happens before the try block, so the finally cleanup runs only once a scope
		// exists. An unlicensed run returns 1 here without compiling anything.
		var licensing = await EnsureCommandLineLicenseAsync(parsed, CancellationToken.None).ConfigureAwait(false);
		if (licensing.Authorisation is null)
		{
			return PrintLicenseFailure(licensing.State, licensing.State.FailureReason, parsed.HasFlag("json"));
		}

		try
		{
			// Assess reports structural compatibility and hands back the loaded solution, or null
			// when it could not be loaded. Both an unloadable solution and --strict with
			// unsaveable structure stop here with exit 1.
			var compatibility = SolutionReader.Assess(solutionPath, out var loaded);
			if (loaded is null || (parsed.HasFlag("strict") && !compatibility.CanWrite))
			{
				if (parsed.HasFlag("json"))
				{
					WriteJson(new { success = false, valid = false, structural = ValidationDto(compatibility) });
				}
				else
				{
					PrintStructuralIssues(compatibility);
				}

				return 1;
			}

			// Without --strict, structural issues are only printed in text mode and the check goes
			// on to compile the loaded sources. In JSON mode they appear under "structural" in the
			// final document instead.
			if (!compatibility.CanWrite && !parsed.HasFlag("json"))
			{
				PrintStructuralIssues(compatibility);
			}

			var project = ResolveProject(loaded, parsed.Get("project"));
			var backend = ResolveBackend(project, parsed);
			// The backend log line goes to the error stream, and only in text mode, keeping JSON
			// output a single document on stdout.
			if (!parsed.HasFlag("json"))
			{
				ErrorOutput.WriteLine(backend.LogMessage);
			}
			var target = project.Type.ToCompilationTargetKind();
			// Release options are used with only the target kind and OS replaced, so the
			// conditional-compilation branches for the chosen OS are the ones checked.
			var checkOptions = CompilationOptions.ReleaseBuild with { Target = target, TargetOS = checkTargetOS };
			var sources = loaded.GetCompilationSourcesWithMap(project, CompilationTarget.Full, compilationOptions: checkOptions);
			var result = MultiFileCompiler.Compile(
				sources.Sources,
				sourceByFile: sources.RawSourceByFile,
				nestedSegments: sources.NestedSegments,
				builtInApiCatalog: sources.BuiltInApiCatalog,
				compilationOptions: checkOptions,
				eventHandlerSources: sources.EventHandlerSources,
				webLayoutDiagnostics: sources.WebLayoutDiagnostics);
			var diagnostics = result.Errors.Concat(result.Warnings ?? []).ToList();
			// The C# backend step runs only after the main compile produced a programme with no
			// errors. Its CompiledOperationException errors are merged into the same list rather
			// than aborting the check.
			if (backend.Backend == OperationBackend.CSharp && result.Errors.Count == 0 && result.Programme is not null)
			{
				try
				{
					CompiledOperationCompiler.Build(result.Programme, CompiledInstrumentation.Disabled);
				}
				catch (CompiledOperationException ex)
				{
					diagnostics.AddRange(ex.Errors);
				}
			}
			// Web projects also compile their canvas client, and its errors join the list.
			if (project.Type == ProjectType.Web)
			{
				var webClient = WebCanvasClientCompiler.Compile(loaded, project);
				diagnostics.AddRange(webClient.Errors);
			}

			// Each non-worker project also builds its worker deployment graph for the same target
			// OS, adding both its errors and its warnings.
			if (project.Type != ProjectType.Worker)
			{
				var graph = WorkerDeploymentBuilder.Build(loaded, project, targetOS: checkTargetOS);
				diagnostics.AddRange(graph.Errors);
				diagnostics.AddRange(graph.Warnings);
			}

			// Only Error severity fails the check. A list holding only warnings still exits 0, but
			// the text path then prints the warnings instead of the success line.
			var success = diagnostics.All(diagnostic => diagnostic.Severity != DiagnosticSeverity.Error);

			if (parsed.HasFlag("json"))
			{
				WriteJson(new
				{
					success,
					valid = true,
					structural = ValidationDto(compatibility),
					project = project.Name,
					backend = backend.Name,
					errors = diagnostics.Count(d => d.Severity == DiagnosticSeverity.Error),
					warnings = diagnostics.Count(d => d.Severity == DiagnosticSeverity.Warning),
					diagnostics = diagnostics.Select(ToDiagnosticDto)
				});
			}
			else if (diagnostics.Count == 0)
			{
				// When the structure can't be saved, the message says only that the loaded sources
				// compiled.
				Output.WriteLine(compatibility.CanWrite
					? $"Check succeeded for {project.Name}."
					: $"Compilation succeeded for the loaded sources in {project.Name}.");
			}
			else
			{
				PrintDiagnostics(diagnostics);
			}

			return success ? 0 : 1;
		}
		finally
		{
			// Runs on every exit path after licensing, including exceptions, so a temporary
			// activation made for this run is released.
			await CleanupTransientActivationAsync(licensing, parsed.HasFlag("json")).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Exit codes: 0 when every result passes, 1 for any failed, timed-out or cancelled test, 2 for
	/// usage or selection errors, 3 for compilation, 4 for host infrastructure and 130 for Ctrl+C.
	/// No license is requested.
	/// </summary>
	private static async Task<int> RunTestAsync(string[] args)
	{
		if (args.Length == 0 || IsHelp(args[0]))
		{
			return PrintTestHelp();
		}

		// Parsing and option checks use exit code 2. Only the listed options are accepted, so
		// license options are rejected here as unknown.
		var parsed = ParsedArgs.Parse(args, 2);
		parsed.EnsureOnly(
			["project", "filter", "timeout", "junit", "backend"],
			["all-projects", "list", "fail-fast", "require-tests", "verbose", "json", "keep-test-temp", "no-color"],
			2);
		var solution = SolutionReader.Load(
			parsed.RequireSingleOperand("test requires exactly one solution path.", 2));
		var projects = ResolveTestProjects(solution, parsed);
		// Backends are resolved for every selected project up front. An invalid --backend
		// therefore fails with code 2 before any compilation, including for projects that are
		// later skipped as unsupported.
		var projectBackends = projects.ToDictionary(project => project.Id,
			project => ResolveBackend(project, parsed, 2));
		// Web and Mobile projects have no test runtime. A single selected one is a usage error;
		// with --all-projects they are dropped and reported as skipped.
		var unsupportedProjects = projects
			.Where(project => project.Type is ProjectType.Web or ProjectType.Mobile)
			.ToArray();
		if (unsupportedProjects.Length > 0)
		{
			if (!parsed.HasFlag("all-projects"))
			{
				throw new CliUsageException(unsupportedProjects[0].Type == ProjectType.Mobile
					? $"Mobile project '{unsupportedProjects[0].Name}' does not have a V1 test runtime."
					: "Web projects do not have a V1 test runtime.", 2);
			}

			projects = [.. projects.Where(project => project.Type is not ProjectType.Web and not ProjectType.Mobile)];
		}
		// Built from the dropped projects and attached to most of the JSON documents below, so
		// callers can see what was skipped.
		var unsupported = unsupportedProjects.Select(project => new
		{
			projectId = project.Id,
			projectName = project.Name,
			reason = $"{project.Type} projects do not have a V1 test runtime."
		}).ToArray();
		// Parsed before any compilation, so a malformed timeout fails fast with code 2.
		var timeout = ParseTestTimeout(parsed.Get("timeout"));
		var filters = parsed.GetAll("filter");
		var json = parsed.HasFlag("json");
		if (!json)
		{
			foreach (var project in unsupportedProjects)
			{
				ErrorOutput.WriteLine($"Skipped {project.Name}: {project.Type} projects do not have a V1 test runtime.");
			}
		}
		// Example: --all-projects on a solution holding only Web projects leaves nothing to run
		// and exits 2, with a JSON state of "unsupportedProjects".
		if (projects.Count == 0)
		{
			if (json)
			{
				WriteJson(new
				{
					schemaVersion = 1,
					state = "unsupportedProjects",
					unsupportedProjects = unsupported
				});
			}

			return 2;
		}

		var prepared = new List<(TestCompilationSnapshot Snapshot, IReadOnlyList<TestDescriptor> Selected)>();
		// Projects compile in order, and the first one with errors ends the command with code 3.
		// No test has run by then, so no partial results are written.
		foreach (var project in projects)
		{
			var snapshot = new TestCompilationService().Compile(solution, project);
			// The C# backend check runs only on an error-free snapshot that has a programme; its
			// failure also maps to exit code 3.
			if (projectBackends[project.Id].Backend == OperationBackend.CSharp &&
				snapshot.Programme is not null && snapshot.Errors.Count == 0)
			{
				try
				{
					CompiledOperationCompiler.Build(snapshot.Programme, CompiledInstrumentation.Disabled);
				}
				catch (CompiledOperationException ex)
				{
					if (json)
					{
						WriteJson(new
						{
							schemaVersion = 1,
							state = "compilationFailed",
							diagnostics = ex.Errors.Select(ToDiagnosticDto)
						});
					}
					else
					{
						PrintDiagnostics(ex.Errors);
					}

					return 3;
				}
			}

			if (snapshot.Errors.Count > 0)
			{
				if (json)
				{
					WriteJson(new
					{
						schemaVersion = 1,
						state = "compilationFailed",
						unsupportedProjects = unsupported,
						project = new { id = project.Id, name = project.Name },
						diagnostics = snapshot.Errors.Select(ToDiagnosticDto)
					});
				}
				else
				{
					PrintDiagnostics(snapshot.Errors);
				}

				return 3;
			}

			// Each project's filters are applied to its own manifest, and the snapshot is kept
			// together with the tests that were selected.
			prepared.Add((snapshot, TestSelection.Filter(snapshot.Manifest.Tests, filters)));
		}

		// The selection is counted across all projects. A zero total fails with 2 only under
		// --require-tests; otherwise each project goes on to produce an empty run.
		var total = prepared.Sum(item => item.Selected.Count);
		if (total == 0 && parsed.HasFlag("require-tests"))
		{
			if (json)
			{
				WriteJson(new
				{
					schemaVersion = 1,
					state = "noTests",
					testCount = 0,
					unsupportedProjects = unsupported
				});
			}
			else
			{
				ErrorOutput.WriteLine("No tests matched the requested selection.");
			}

			return 2;
		}

		// --list stops after compilation and selection, so it needs no test host and exits 0
		// whatever the counts are.
		if (parsed.HasFlag("list"))
		{
			if (json)
			{
				WriteJson(new
				{
					schemaVersion = 1,
					state = "listed",
					unsupportedProjects = unsupported,
					projectCount = prepared.Sum(item => item.Snapshot.Manifest.Tests.Count),
					testCount = total,
					tests = prepared.SelectMany(item => item.Selected).Select(test => new
					{
						stableId = test.StableId,
						displayName = test.DisplayName,
						sourcePath = test.SourcePath,
						line = test.Line,
						column = test.Column
					})
				});
			}
			else
			{
				foreach (var item in prepared)
				{
					Output.WriteLine($"{item.Snapshot.Project.Name} ({item.Selected.Count} tests)");
					foreach (var test in item.Selected)
					{
						Output.WriteLine(test.DisplayName);
					}
				}
			}

			return 0;
		}

		// The test host is located only when tests will actually run.
		var host = TestHostResolver();
		if (!host.Available)
		{
			if (json)
			{
				WriteJson(new
				{
					schemaVersion = 1,
					state = "infrastructureFailure",
					message = host.Message,
					unsupportedProjects = unsupported
				});
			}
			else
			{
				ErrorOutput.WriteLine(host.Message);
			}

			return 4;
		}

		using var cancellation = new CancellationTokenSource();
		// Setting Cancel keeps the process alive on Ctrl+C, so the token can unwind the run and
		// the handler is still removed in finally; the cancellation then yields 130.
		ConsoleCancelEventHandler cancelHandler = (_, eventArgs) =>
		{
			eventArgs.Cancel = true;
			cancellation.Cancel();
		};
		Console.CancelKeyPress += cancelHandler;
		var summaries = new List<TestRunSummary>();
		var jsonRuns = new List<System.Text.Json.JsonElement>();
		try
		{
			foreach (var item in prepared)
			{
				var backend = projectBackends[item.Snapshot.Project.Id];
				if (!json)
				{
					ErrorOutput.WriteLine(backend.LogMessage);
				}
				// A test snapshot is created per project for its chosen backend and disposed at
				// the end of that loop iteration.
				await using var testSnapshot = await CompiledOperationCompiler.CreateTestSnapshotAsync(
					item.Snapshot, backend.Backend, cancellationToken: cancellation.Token);
				var started = DateTimeOffset.UtcNow;
				TestRunSummary summary;
				// A project with no selected tests gets an empty summary, with equal start and end
				// times, without contacting the host.
				if (item.Selected.Count == 0)
				{
					summary = new TestRunSummary(Guid.NewGuid().ToString(), started, started, [], []);
				}
				else
				{
					summary = await TestRunExecutor(host.Spec, testSnapshot, new TestRunRequest(
						item.Selected.Select(test => test.StableId).ToArray(),
						timeout,
						parsed.HasFlag("fail-fast"),
						parsed.HasFlag("keep-test-temp")), cancellation.Token);
				}
				summaries.Add(summary);
				if (json)
				{
					// The per-project document is written as text and parsed. Its root element is
					// cloned so it stays usable apart from the parsed document when runs are
					// combined below.
					using var stream = new StringWriter();
					TestResultDocumentWriter.Write(stream, testSnapshot, summary,
						item.Snapshot.Manifest.Tests.Count, item.Selected.Count);
					jsonRuns.Add(JsonDocument.Parse(stream.ToString()).RootElement.Clone());
				}
				else
				{
					TestResultRenderer.WriteHuman(Output, item.Snapshot.Project.Name,
						item.Snapshot.Manifest.Tests.Count, summary, parsed.HasFlag("verbose"));
				}

				var junit = parsed.Get("junit");
				if (!string.IsNullOrWhiteSpace(junit))
				{
					// With several projects, each JUnit file gets a project suffix:
					// "out/results.xml" for project "A/B" becomes "out/results-A_B.xml", and
					// "report" without an extension becomes "report-A_B". With one project the
					// path is used as given.
					if (prepared.Count > 1)
					{
						var extension = Path.GetExtension(junit);
						junit = $"{(extension.Length == 0 ? junit : junit[..^extension.Length])}-{SanitiseFileName(item.Snapshot.Project.Name)}{extension}";
					}
					await JUnitTestResultWriter.WriteAtomicAsync(junit, item.Snapshot.Project.Name, summary, cancellation.Token);
				}

				// --fail-fast is passed to the host for tests within a project, and here it also
				// skips the remaining projects after the first unsuccessful summary.
				if (parsed.HasFlag("fail-fast") && !summary.Succeeded)
				{
					break;
				}
			}
		}
		catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
		{
			// Only cancellation from this run's own token maps to 130; any other cancellation
			// propagates to RunAsync. Output already written for finished projects stays, and no
			// combined JSON document is produced.
			return 130;
		}
		finally
		{
			Console.CancelKeyPress -= cancelHandler;
		}

		if (json)
		{
			// A single run with nothing skipped is printed as its own document. Otherwise the runs
			// are wrapped in a versioned document together with the skipped list.
			if (jsonRuns.Count == 1 && unsupportedProjects.Length == 0)
			{
				Output.WriteLine(jsonRuns[0].GetRawText());
			}
			else
			{
				WriteJson(new
				{
					schemaVersion = 1,
					projects = jsonRuns,
					unsupportedProjects = unsupported
				});
			}
		}
		// An infrastructure failure takes precedence over test outcomes: if any summary reports
		// one, the exit code is 4 even when tests also failed.
		if (summaries.Any(summary => summary.InfrastructureFailure is not null))
		{
			return 4;
		}

		// Only Failed, Timeout and Cancelled count as failures. Every other status, and an empty
		// result set, gives 0.
		return summaries.SelectMany(summary => summary.Results).Any(result =>
			result.Status is TestResultStatus.Failed or TestResultStatus.Timeout or TestResultStatus.Cancelled)
			? 1 : 0;
	}

	/// <summary>
	/// --all-projects returns every project, and combining it with --project is a usage error with
	/// code 2. Otherwise one project is chosen by name or id, then the active project, then the
	/// first project.
	/// </summary>
	private static List<TelsarenProject> ResolveTestProjects(TelsarenSolution solution, ParsedArgs parsed)
	{
		if (parsed.HasFlag("all-projects"))
		{
			if (parsed.Has("project"))
			{
				throw new CliUsageException("--project and --all-projects cannot be used together.", 2);
			}

			return [.. solution.Projects];
		}

		return [ResolveProject(solution, parsed.Get("project"))];
	}

	/// <summary>
	/// A missing or blank value means no timeout is passed to the host.
	/// </summary>
	private static TimeSpan? ParseTestTimeout(string? value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return null;
		}

		value = value.Trim();
		// Only a lower-case trailing "s" or "m" is accepted, compared by character. For example
		// "10s" gives 10 seconds and "1.5m" gives 90 seconds. "10", "10S", "0s" and "-5s" are
		// usage errors with code 2.
		var multiplier = value.EndsWith('s') ? 1.0 : value.EndsWith('m') ? 60.0 : double.NaN;
		// The invariant culture makes "1.5" parse the same way on every machine locale; infinity
		// is excluded so TimeSpan.FromSeconds gets a finite value.
		if (!double.IsNaN(multiplier) && double.TryParse(value[..^1], NumberStyles.Float, CultureInfo.InvariantCulture,
			out var number) && number > 0 && !double.IsInfinity(number))
		{
			return TimeSpan.FromSeconds(number * multiplier);
		}

		throw new CliUsageException("--timeout must be a positive duration such as 10s or 2m.", 2);
	}

	/// <summary>
	/// Each character invalid in a file name on the current platform becomes an underscore, so
	/// "A/B" becomes "A_B".
	/// </summary>
	private static string SanitiseFileName(string value)
		=> new(value.Select(character => Path.GetInvalidFileNameChars().Contains(character) ? '_' : character).ToArray());

	/// <summary>Builds or publishes the selected project for each requested runtime identifier.</summary>
	private static async Task<int> RunPackageAsync(string[] args, bool isPublish)
	{
		// Usage errors here use exit code 1, and the first operand is taken as the solution path.
		var parsed = ParsedArgs.Parse(args);
		var operation = isPublish ? "publish" : "build";
		var solutionPath = parsed.RequireOperand($"{operation} requires a solution path.");
		// As in check, licensing precedes the try block, so an unlicensed run exits 1 before the
		// solution is even loaded.
		var licensing = await EnsureCommandLineLicenseAsync(parsed, CancellationToken.None).ConfigureAwait(false);
		if (licensing.Authorisation is null)
		{
			return PrintLicenseFailure(licensing.State, licensing.State.FailureReason, parsed.HasFlag("json"));
		}

		try
		{
		// Loading happens inside the try, so a load failure still releases any temporary
		// activation.
		var solution = SolutionReader.Load(solutionPath);
		var project = ResolveApplicationProject(solution, parsed.Get("project"));
		var backend = ResolveBackend(project, parsed);
		if (!parsed.HasFlag("json"))
		{
			ErrorOutput.WriteLine(backend.LogMessage);
		}

		// Mobile projects leave here for the iOS export path, which checks its own RID and option
		// combinations.
		if (project.Type == ProjectType.Mobile)
		{
			var exitCode = await RunMobilePackageAsync(
				parsed, solution, project, licensing.Authorisation, isPublish).ConfigureAwait(false);
			return exitCode;
		}

		// These options apply only to iOS export, so passing them for any other project type is a
		// usage error rather than being ignored.
		if (parsed.Has("configuration") || parsed.Has("signing-identity") ||
			parsed.Has("provisioning-profile") || parsed.HasFlag("no-debugger"))
		{
			throw new CliUsageException("iOS export configuration, signing and debugger options apply only to Mobile projects.", 1);
		}

		// A Worker can't be the direct target; it is packaged through the worker deployment graph
		// of a project that depends on it.
		if (project.Type == ProjectType.Worker)
		{
			throw new CliUsageException(
				"Worker projects are packaged only as dependencies of a command-line or desktop project.", 1);
		}
		var compilationSources = solution.GetCompilationSourcesWithMap(project);
		// Explicit --rid values are de-duplicated case-insensitively, keeping first-seen order;
		// with none, the project's configured RIDs are used.
		var rids = ResolveRids(project, parsed.GetAll("rid"));
		// Both package formats are resolved before any work starts, so a bad combination fails
		// with code 2 before compiling or writing output.
		var windowsFormat = ResolveWindowsPublishFormat(parsed.Get("windows-format"), isPublish, project, rids);
		var linuxFormat = ResolveLinuxPublishFormat(parsed.Get("linux-format"), isPublish, project, rids);
		var outputDirectory = parsed.Get("output");
		// The default directory is derived from the solution path, the project name and build
		// versus publish; each RID later gets its own subfolder under it.
		if (outputDirectory is null)
		{
			outputDirectory = PublishOutputPathResolver.GetBaseOutputDirectory(
				solution.FilePath, project.Name, isPublish);
		}
		// Built once and shared by every per-RID request.
		var buildSettings = CreateEffectiveBuildSettings(project);
		// The web client compiles once for all RIDs. A failure ends the command with exit 1 before
		// any RID is attempted, reporting the errors as JSON or as text.
		var webClient = project.Type == ProjectType.Web
			? WebCanvasClientCompiler.Compile(solution, project) : null;

		if (webClient is not null && !webClient.Success)
		{
			if (parsed.HasFlag("json"))
			{
				WriteJson(new
				{
					success = false,
					operation,
					project = project.Name,
					outputPath = outputDirectory,
					errors = webClient.Errors.Select(ToDiagnosticDto)
				});
			}
			else
			{
				PrintDiagnostics(webClient.Errors);
			}

			return 1;
		}
		// In text mode progress messages go to the error stream; in JSON mode none are reported,
		// so stdout carries only the final document.
		var progress = parsed.HasFlag("json") ? null : new Progress<string>(message => ErrorOutput.WriteLine(message));

		var results = new List<PublishResult>();
		// RIDs are processed in order, and the loop stops at the first failure from the worker
		// graph, a missing host, C# preparation or publishing itself. A failing stage still adds
		// exactly one result.
		foreach (var rid in rids)
		{
			var workerGraph = WorkerDeploymentBuilder.Build(
				solution, project, rid: rid);
			if (!workerGraph.Success)
			{
				results.Add(new PublishResult(false, "", workerGraph.Errors.Concat(workerGraph.Warnings).ToList(),
					Array.Empty<PublishArtifact>(), PublishStage.Compile));
				break;
			}
			var web = project.Type == ProjectType.Web
				? WebInstallationDeploymentBuilder.TryBuild(project) : null;
			// Resources accumulate in order: project assets (with web installation data for Web
			// projects), then the worker graph's resources, then plugin resources built for this
			// RID.
			var resources = ProjectAssetDeployment.CollectResources(solution, project, web);
			resources.AddRange(workerGraph.Resources);
			resources.AddRange(PluginDeploymentBuilder.BuildResources(solution, project, rid));
			// For Web projects the deployment input gets the relative paths of every collected
			// resource along with the layout manifest, the compiled client and image assets.
			var deployment = project.Type == ProjectType.Web
				? WebDeploymentInputFactory.Create(
					compilationSources.WebLayoutManifest, project,
					resources.Select(resource => resource.RelativePath).ToArray(),
					webClient, ProjectAssetDeployment.CollectWebImageAssets(solution, project),
					webInstallation: web?.Deployment)
				: null;
			var runtimeProjectPath = PublishHostProjectPathResolver(project.Type, rid);
			if (runtimeProjectPath is null)
			{
				// Names the host that would be needed, so the error tells which runtime is missing
				// for which RID folder.
				var runtimeName = project.Type switch
				{
					ProjectType.Desktop => "Telsaren.Host.Desktop",
					ProjectType.Web => "Telsaren.Host.Web",
					_ => "Telsaren.Host.CLI"
				};
				var error = new CompilationError(
					isPublish ? "Publish Error" : "Build Error",
					$"Cannot locate {runtimeName} runtime for {BuildTargetInfo.GetOutputFolderName(rid)}.", "", 0, 0);
				results.Add(new PublishResult(false, "", [error], Array.Empty<PublishArtifact>(), PublishStage.Publish));
				break;
			}

			if (!parsed.HasFlag("json"))
			{
				ErrorOutput.WriteLine($"{(isPublish ? "Publishing" : "Building")} {project.Name} for {BuildTargetInfo.GetOutputFolderName(rid)}...");
			}

			// Each RID writes to its own folder, named from the RID by BuildTargetInfo, beneath
			// the output directory.
			var rawOutput = Path.Combine(outputDirectory, BuildTargetInfo.GetOutputFolderName(rid));
			var request = new PublishRequest(
				compilationSources.Sources,
				buildSettings,
				project.Metadata,
				rawOutput,
				runtimeProjectPath,
				rid,
				project.AppIconData,
				resources,
				isPublish,
				solution.FilePath,
				project.MacDmgBackgroundData,
				windowsFormat,
				linuxFormat,
				compilationSources.EventHandlerSources,
				compilationSources.BuiltInApiCatalog,
				compilationSources.WebLayoutDiagnostics,
				project.Type.ToCompilationTargetKind(),
				Deployment: deployment,
				WebImage: webClient?.Image,
				WebSettings: null,
				AppIcons: project.AppIcons);
			// For the C# backend the prepared request replaces the original. Its compile errors
			// are remapped to the original sources and recorded as a Compile-stage failure.
			if (backend.Backend == OperationBackend.CSharp)
			{
				try
				{
					request = CompiledPublishCompiler.Prepare(request);
				}
				catch (CompiledOperationException ex)
				{
					results.Add(new PublishResult(false, "",
						AdjustDiagnostics(ex.Errors, compilationSources.NestedSegments),
						Array.Empty<PublishArtifact>(), PublishStage.Compile));
					break;
				}
			}
			var result = await PublishRequestRunner(request, licensing.Authorisation, CancellationToken.None, progress);
			// Publish diagnostics are remapped to their original source locations before being
			// stored, so both text and JSON report the authored file and line.
			results.Add(result with { Errors = AdjustDiagnostics(result.Errors, compilationSources.NestedSegments) });
			if (!result.Success)
			{
				break;
			}
		}

		// Every RID needs its own successful result: with three RIDs where the second fails, the
		// loop stops at two results and success is false. With no RIDs the loop doesn't run and 0
		// equals 0.
		var success = results.Count == rids.Count && results.All(r => r.Success);
		if (parsed.HasFlag("json"))
		{
			WriteJson(new
			{
				success,
				operation,
				project = project.Name,
				outputPath = outputDirectory,
				backend = backend.Name,
				results = results.Select(ToPublishResultDto)
			});
		}
		else
		{
			// Errors are printed for every recorded result, failed or not; the success line and
			// the artifact list appear only when the whole run succeeded.
			foreach (var result in results)
			{
				if (result.Errors.Count > 0)
				{
					PrintDiagnostics(result.Errors);
				}
			}

			if (success)
			{
				Output.WriteLine($"{(isPublish ? "Publish" : "Build")} succeeded: {outputDirectory}");
				foreach (var artifact in results.SelectMany(r => r.Artifacts))
				{
					Output.WriteLine($"{artifact.Kind}: {artifact.Path}");
				}
			}
		}

		return success ? 0 : 1;
		}
		finally
		{
			// Runs after the mobile path too, since that path returns from inside the try.
			await CleanupTransientActivationAsync(licensing, parsed.HasFlag("json")).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Returns 0 on success, 1 on failure and 130 when the export was cancelled.
	/// </summary>
	private static async Task<int> RunMobilePackageAsync(ParsedArgs parsed, TelsarenSolution solution,
		TelsarenProject project, LicensedFeatureAuthorisation authorisation, bool isPublish)
	{
		var operation = isPublish ? "publish" : "build";
		var requestedRids = parsed.GetAll("rid");
		// Debug and Release are matched case-insensitively and given their canonical spelling; any
		// other value is passed to the export request unchanged.
		var configuration = parsed.Get("configuration") ?? "Release";
		if (configuration.Equals("Debug", StringComparison.OrdinalIgnoreCase)) {
			configuration = "Debug";
		}
		else if (configuration.Equals("Release", StringComparison.OrdinalIgnoreCase)) {
			configuration = "Release";
		}
		// The output directory is made absolute before it is handed to the workflow and reported.
		var outputDirectory = Path.GetFullPath(parsed.Get("output")
			?? PublishOutputPathResolver.GetBaseOutputDirectory(solution.FilePath, project.Name, isPublish));
		// Publish always uses the Publish method. Build uses AdHoc for an explicit ios-arm64 RID
		// and Development otherwise, including with no RID or the simulator RID. RID comparisons
		// here are case-sensitive.
		var method = isPublish ? MobileExportMethod.Publish
			: requestedRids.FirstOrDefault() == "ios-arm64" ? MobileExportMethod.AdHoc : MobileExportMethod.Development;
		MobileExportWorkflowResult result;
		// Invalid combinations become a failed result without running the workflow: more than one
		// RID, a publish RID other than ios-arm64, a build RID outside the two iOS RIDs, or a
		// desktop format option. They are reported like other failures, with exit 1. Example:
		// build with both iOS RIDs fails here.
		if (requestedRids.Count > 1 || (requestedRids.Count == 1 &&
			(isPublish ? requestedRids[0] != "ios-arm64" : requestedRids[0] is not ("ios-arm64" or "iossimulator-arm64"))) ||
			parsed.Has("windows-format") || parsed.Has("linux-format"))
		{
			result = MobileExportWorkflowResult.Failed("mob.export.method.invalid",
				"Mobile Build accepts one ios-arm64 or iossimulator-arm64 target; Publish accepts ios-arm64. Desktop package formats do not apply.");
		}
		else
		{
			using var cancellation = new CancellationTokenSource();
			// As in the test command, setting Cancel turns Ctrl+C into token cancellation instead
			// of ending the process.
			ConsoleCancelEventHandler cancel = (_, eventArgs) =>
			{
				eventArgs.Cancel = true;
				cancellation.Cancel();
			};
			Console.CancelKeyPress += cancel;
			try
			{
				// ExportProgress serialises writes, so reports arriving from different threads
				// don't interleave on the error stream.
				IProgress<string>? progress = parsed.HasFlag("json") ? null : new ExportProgress(ErrorOutput);
				result = await MobileExportRequestRunner(
					new MobileExportWorkflowRequest(solution, project, method, configuration, outputDirectory,
						!isPublish && !parsed.HasFlag("no-debugger"), parsed.Get("signing-identity"),
						parsed.Get("provisioning-profile")),
					authorisation, cancellation.Token, progress).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				// Cancellation from the workflow becomes a cancelled result, so the report below
				// still runs and the exit code becomes 130.
				result = new MobileExportWorkflowResult(MobileNativeExportResult.WasCancelled(), null, []);
			}
			finally
			{
				Console.CancelKeyPress -= cancel;
			}
		}

		// Readiness details are included only when the workflow supplied them, and each artifact
		// path may be null.
		if (parsed.HasFlag("json"))
		{
			WriteJson(new
			{
				success = result.Succeeded,
				cancelled = result.Cancelled,
				operation,
				project = project.Name,
				outputPath = outputDirectory,
				method = method.ToString(),
				configuration,
				failureCode = result.Native.FailureCode,
				failureMessage = result.Native.FailureMessage,
				diagnostics = result.Diagnostics.Select(ToDiagnosticDto),
				readiness = result.Readiness is null ? null : new
				{
					state = result.Readiness.State.ToString(),
					result.Readiness.DiagnosticCodes,
					result.Readiness.RecoveryActions,
					result.Readiness.DetectedValues,
					result.Readiness.RequiredValues
				},
				artifacts = new
				{
					app = result.Native.AppBundlePath,
					archive = result.Native.ArchivePath,
					ipa = result.Native.IpaPath,
					symbols = result.Native.SymbolsPath
				},
				marker = result.Native.Marker
			});
		}
		else if (result.Succeeded) {
			PrintDiagnostics(result.Diagnostics);
			Output.WriteLine($"{(isPublish ? "Publish" : "Build")} succeeded: {outputDirectory}");
			// Only artifacts that have a path are listed.
			foreach (var artifact in new[] {
				("iOS app", result.Native.AppBundlePath),
				("App Store IPA", result.Native.IpaPath),
				("Archive", result.Native.ArchivePath),
				("Native symbols", result.Native.SymbolsPath)
			}) if (artifact.Item2 is not null) {
				Output.WriteLine($"{artifact.Item1}: {artifact.Item2}");
			}
		}
		else {
			// A cancelled export is reported as such; any other failure is shown as the native
			// failure code and message, followed by diagnostics.
			ErrorOutput.WriteLine($"Mobile project '{project.Name}': " + (result.Cancelled
				? "Export cancelled; the last-good output was preserved."
				: $"{result.Native.FailureCode}: {result.Native.FailureMessage}"));
			PrintDiagnostics(result.Diagnostics);
		}
		// Cancellation is checked first, so a cancelled result gives 130 whatever Succeeded
		// reports.
		return result.Cancelled ? 130 : result.Succeeded ? 0 : 1;
	}

	/// <summary>
	/// Validation comes first, and an already usable license needs no activation. Otherwise the
	/// returned scope carries the failing state, and its null Authorisation tells the caller to
	/// stop.
	/// </summary>
	private static async Task<CommandLineLicenseScope> EnsureCommandLineLicenseAsync(ParsedArgs parsed, CancellationToken ct)
	{
		var service = LicenseServiceFactory();
		var validation = await service.ValidateAsync(parsed.HasFlag("force-license-refresh"), ct).ConfigureAwait(false);
		if (validation.State.CanUseLicensedFeatures)
		{
			return CommandLineLicenseScope.NotTransient(service, validation.State);
		}
		// Only the --license-key-* options lead to a temporary activation here;
		// ReadLicenseKeyAsync also accepts the shorter --key-* names, but they are not counted by
		// this check.
		if (!HasInlineLicenseKeySource(parsed))
		{
			return CommandLineLicenseScope.NotTransient(service, validation.State);
		}

		var key = await ReadLicenseKeyAsync(parsed).ConfigureAwait(false);
		// On success the key and instance id are kept in the scope, so
		// CleanupTransientActivationAsync can deactivate exactly this instance afterwards.
		var activation = await service.CreateTemporaryActivationAsync(key, ct).ConfigureAwait(false);
		return activation.Success
			? CommandLineLicenseScope.Transient(service, activation.State, key, activation.State.InstanceId!)
			: CommandLineLicenseScope.NotTransient(service, activation.State);
	}

	/// <summary>
	/// Never throws and never changes the command's exit code; each failure ends as a note on the
	/// error stream, whatever the output mode.
	/// </summary>
	private static async Task CleanupTransientActivationAsync(
		CommandLineLicenseScope scope,
		bool json)
	{
		// Scopes backed by an existing activation are left alone, so a normal licensed machine is
		// never deactivated by a command.
		if (!scope.IsTransient)
		{
			return;
		}

		var key = scope.TransientLicenseKey;
		var instanceId = scope.TransientInstanceId;
		// Without both values the scoped deactivation can't be addressed, so only the note is
		// written.
		if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(instanceId))
		{
			ErrorOutput.WriteLine("Note: could not clean up a temporary licence activation (missing activation details). It can be removed from the Lemon Squeezy dashboard.");
			return;
		}

		// Both an unsuccessful result and an exception lead to the same note, keeping cleanup from
		// masking the command's own result.
		try
		{
			var cleanup = await scope.Service
				.DeactivateScopedInstanceAsync(key, instanceId)
				.ConfigureAwait(false);
			if (!cleanup.Success)
			{
				ErrorOutput.WriteLine("Note: could not clean up the temporary licence activation. It can be removed from the Lemon Squeezy dashboard.");
			}
		}
		catch
		{
			ErrorOutput.WriteLine("Note: could not clean up the temporary licence activation. It can be removed from the Lemon Squeezy dashboard.");
		}
	}

	/// <summary>
	/// True when any --license-key-* option is present; the key's actual content is read later.
	/// </summary>
	private static bool HasInlineLicenseKeySource(ParsedArgs parsed)
		=> parsed.Has("license-key-env") || parsed.Has("license-key-file") || parsed.HasFlag("license-key-stdin");

	private static async Task<string> ReadLicenseKeyAsync(ParsedArgs parsed)
	{
		// Each short name and its license- prefixed twin count as one source. For example
		// --key-env with --license-key-file makes two sources and is a usage error.
		var sources = 0;
		if (parsed.Has("key-env") || parsed.Has("license-key-env"))
		{
			sources++;
		}
		if (parsed.Has("key-file") || parsed.Has("license-key-file"))
		{
			sources++;
		}
		if (parsed.HasFlag("key-stdin") || parsed.HasFlag("license-key-stdin"))
		{
			sources++;
		}

		if (sources == 0)
		{
			throw new CliUsageException("Provide the license key with --key-env, --key-file, or --key-stdin.");
		}

		if (sources > 1)
		{
			throw new CliUsageException("Provide only one license key source.");
		}

		// Exactly one source remains by now; the environment variable is tried first, then the
		// file, and stdin only when neither name was given.
		var envName = parsed.Get("key-env") ?? parsed.Get("license-key-env");
		if (!string.IsNullOrWhiteSpace(envName))
		{
			// The value is trimmed, so a key with surrounding whitespace or a trailing newline
			// still works.
			var value = Environment.GetEnvironmentVariable(envName);
			if (string.IsNullOrWhiteSpace(value))
			{
				throw new CliUsageException($"Environment variable `{envName}` is empty or not set.");
			}

			return value.Trim();
		}

		var filePath = parsed.Get("key-file") ?? parsed.Get("license-key-file");
		if (!string.IsNullOrWhiteSpace(filePath))
		{
			if (!File.Exists(filePath))
			{
				throw new CliUsageException($"License key file `{filePath}` does not exist.");
			}

			// The whole file is read and trimmed, so a trailing newline after the key is harmless.
			return (await File.ReadAllTextAsync(filePath).ConfigureAwait(false)).Trim();
		}

		// The whole of Input is read, so the key must be piped in and the stream closed.
		return (await Input.ReadToEndAsync().ConfigureAwait(false)).Trim();
	}

	/// <summary>
	/// An explicit name matches a project name or id case-insensitively, and no match is a usage
	/// error. Otherwise the active project is used if it still exists, then the first project; an
	/// empty solution is a usage error.
	/// </summary>
	private static TelsarenProject ResolveProject(TelsarenSolution solution, string? projectName)
	{
		if (!string.IsNullOrWhiteSpace(projectName))
		{
			return solution.Projects.FirstOrDefault(p =>
				p.Name.Equals(projectName, StringComparison.OrdinalIgnoreCase) ||
				p.Id.Equals(projectName, StringComparison.OrdinalIgnoreCase))
				   ?? throw new CliUsageException($"Project `{projectName}` was not found.");
		}

		if (!string.IsNullOrWhiteSpace(solution.ActiveProjectName))
		{
			var active = solution.Projects.FirstOrDefault(p =>
				p.Name.Equals(solution.ActiveProjectName, StringComparison.OrdinalIgnoreCase));
			if (active is not null)
			{
				return active;
			}
		}

		return solution.Projects.FirstOrDefault()
			   ?? throw new CliUsageException("The solution contains no projects.");
	}

	/// <summary>
	/// An explicit name goes through ResolveProject and may pick a Worker, which RunPackageAsync
	/// then rejects. Otherwise the preference order is the application project id, the active
	/// project, then the first project, each restricted to non-workers.
	/// </summary>
	private static TelsarenProject ResolveApplicationProject(TelsarenSolution solution, string? projectName)
	{
		if (!string.IsNullOrWhiteSpace(projectName))
		{
			return ResolveProject(solution, projectName);
		}

		if (!string.IsNullOrWhiteSpace(solution.ApplicationProjectId))
		{
			var application = solution.Projects.FirstOrDefault(project =>
				project.Type != ProjectType.Worker &&
				project.Id.Equals(solution.ApplicationProjectId, StringComparison.OrdinalIgnoreCase));
			if (application is not null)
			{
				return application;
			}
		}

		// The final fallback applies when every project is a Worker: it returns the active or
		// first project, or throws for an empty solution.
		return solution.Projects.FirstOrDefault(project =>
			project.Type != ProjectType.Worker &&
			project.Name.Equals(solution.ActiveProjectName, StringComparison.OrdinalIgnoreCase))
			?? solution.Projects.FirstOrDefault(project => project.Type != ProjectType.Worker)
			?? ResolveProject(solution, null);
	}

	/// <summary>
	/// Example: "--rid Linux-x64 --rid linux-x64" yields just "Linux-x64", the first spelling seen;
	/// order is kept otherwise.
	/// </summary>
	private static List<string> ResolveRids(TelsarenProject project, IReadOnlyList<string> requestedRids)
	{
		if (requestedRids.Count > 0)
		{
			return requestedRids.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
		}

		var selection = PublishTargetSelection.FromProject(project);
		return selection.ConfiguredRids.ToList();
	}

	/// <summary>
	/// For build, the option is rejected and Msix is returned. For publish without a value, Cli
	/// projects get File, while others get Msix on Windows hosts and Zip elsewhere, even when no
	/// Windows RID is selected.
	/// </summary>
	private static WindowsPublishFormat ResolveWindowsPublishFormat(
		string? value,
		bool isPublish,
		TelsarenProject project,
		IReadOnlyList<string> rids)
	{
		if (!isPublish)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				throw new CliUsageException("--windows-format is only valid with `telsaren publish`.", 2);
			}

			return WindowsPublishFormat.Msix;
		}

		var hasWindowsTarget = rids.Any(rid =>
			rid.StartsWith("win-", StringComparison.OrdinalIgnoreCase));
		if (string.IsNullOrWhiteSpace(value))
		{
			if (project.Type == ProjectType.Cli)
			{
				return WindowsPublishFormat.File;
			}

			return OperatingSystem.IsWindows()
				? WindowsPublishFormat.Msix
				: WindowsPublishFormat.Zip;
		}

		// An explicit format requires at least one "win-" RID, compared case-insensitively.
		if (!hasWindowsTarget)
		{
			throw new CliUsageException("--windows-format requires a Windows publish target.", 2);
		}

		var normalised = value.Trim().ToLowerInvariant();
		// Desktop accepts msix, folder and zip, with "folder" mapping to File. Cli accepts folder
		// and zip, and names MSIX in its own error; every other project type is rejected.
		if (project.Type == ProjectType.Desktop)
		{
			return normalised switch
			{
				"msix" => WindowsPublishFormat.Msix,
				"folder" => WindowsPublishFormat.File,
				"zip" => WindowsPublishFormat.Zip,
				_ => throw new CliUsageException(
					"--windows-format must be `msix`, `folder`, or `zip`.", 2)
			};
		}

		if (project.Type == ProjectType.Cli)
		{
			return normalised switch
			{
				"folder" => WindowsPublishFormat.File,
				"zip" => WindowsPublishFormat.Zip,
				"msix" => throw new CliUsageException("MSIX requires a Windows desktop publish target.", 2),
				_ => throw new CliUsageException(
					"--windows-format must be `folder` or `zip` for a command-line project.", 2)
			};
		}

		throw new CliUsageException("--windows-format requires a Windows desktop publish target.", 2);
	}

	/// <summary>
	/// For build, the option is rejected and AppImage is returned. For publish without a value,
	/// only a Desktop project with a "linux-" RID on a non-Linux host gets Portable; every other
	/// case gets AppImage.
	/// </summary>
	private static LinuxPublishFormat ResolveLinuxPublishFormat(
		string? value,
		bool isPublish,
		TelsarenProject project,
		IReadOnlyList<string> rids)
	{
		if (!isPublish)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				throw new CliUsageException("--linux-format is only valid with `telsaren publish`.", 2);
			}

			return LinuxPublishFormat.AppImage;
		}

		var hasLinuxTarget = rids.Any(rid =>
			rid.StartsWith("linux-", StringComparison.OrdinalIgnoreCase));
		if (string.IsNullOrWhiteSpace(value))
		{
			if (project.Type != ProjectType.Desktop || !hasLinuxTarget)
			{
				return LinuxPublishFormat.AppImage;
			}

			return OperatingSystem.IsLinux()
				? LinuxPublishFormat.AppImage
				: LinuxPublishFormat.Portable;
		}

		// An explicit format is accepted only for Desktop projects with at least one Linux RID,
		// and is matched case-insensitively after trimming.
		if (project.Type != ProjectType.Desktop || !hasLinuxTarget)
		{
			throw new CliUsageException("--linux-format requires a Linux desktop publish target.", 2);
		}

		return value.Trim().ToLowerInvariant() switch
		{
			"appimage" => LinuxPublishFormat.AppImage,
			"portable" => LinuxPublishFormat.Portable,
			_ => throw new CliUsageException("--linux-format must be `appimage` or `portable`.", 2)
		};
	}

	/// <summary>
	/// For Desktop projects with "osx-" RIDs, a located desktop host project is preferred.
	/// Otherwise bundled hosts are chosen by project type, with every non-Desktop, non-Web type
	/// using the CLI host; null means none was found.
	/// </summary>
	private static string? ResolvePublishHostProjectPath(ProjectType projectType, string rid)
	{
		if (projectType == ProjectType.Desktop && rid.StartsWith("osx-", StringComparison.Ordinal)) {
			var desktopProject = HostProjectLocator.FindDesktopHostProjectPath();
			if (desktopProject is not null)
			{
				return desktopProject;
			}
		}

		return projectType switch
		{
			ProjectType.Desktop => BundledHostLocator.FindDesktopHost(rid)?.DirectoryPath,
			ProjectType.Web => BundledHostLocator.FindWebHost(rid)?.DirectoryPath,
			_ => BundledHostLocator.FindCliHost(rid)?.DirectoryPath
		};
	}

	private static BuildSettings CreateEffectiveBuildSettings(TelsarenProject project)
	{
		// An empty or whitespace app name falls back to the trimmed project name, or to
		// "TelsarenApp" when that is blank too.
		var projectName = string.IsNullOrWhiteSpace(project.Name) ? "TelsarenApp" : project.Name.Trim();
		// Example: project "  Demo  " with a blank AppName gives "Demo"; a blank project name
		// gives "TelsarenApp".
		var appName = string.IsNullOrWhiteSpace(project.BuildSettings.AppName)
			? projectName
			: project.BuildSettings.AppName.Trim();

		return new BuildSettings
		{
			AppName = appName,
			MajorVersion = project.BuildSettings.MajorVersion,
			MinorVersion = project.BuildSettings.MinorVersion,
			PatchVersion = project.BuildSettings.PatchVersion,
			CommandLineArgs = project.BuildSettings.CommandLineArgs,
			TargetRids = [.. project.BuildSettings.TargetRids],
			IncludeODBCSupport = project.BuildSettings.IncludeODBCSupport,
			IncludeVideoSupport = project.BuildSettings.IncludeVideoSupport,
			DefaultWindow = project.BuildSettings.DefaultWindow,
			DefaultWebPage = project.BuildSettings.DefaultWebPage,
			WorkerProjectIds = [.. project.BuildSettings.WorkerProjectIds]
		};
	}

	/// <summary>
	/// Diagnostics without a file or a positive line pass through unchanged. The rest are mapped
	/// from the combined compilation sources back to the authored file and line, using the nested
	/// segment map.
	/// </summary>
	private static List<CompilationError> AdjustDiagnostics(
		IEnumerable<CompilationError> diagnostics,
		IReadOnlyDictionary<string, List<NestedSourceSegment>> nestedSegments)
	{
		var adjusted = new List<CompilationError>();
		foreach (var diagnostic in diagnostics)
		{
			if (string.IsNullOrWhiteSpace(diagnostic.File) || diagnostic.Line <= 0)
			{
				adjusted.Add(diagnostic);
				continue;
			}

			var (file, line) = CompilationSourceMapper.RemapToOriginalSource(
				diagnostic.File,
				diagnostic.Line,
				nestedSegments);
			// DisplayLine is set along with Line so printed and JSON output show the remapped
			// line.
			adjusted.Add(diagnostic with { File = file, Line = line, DisplayLine = line });
		}

		return adjusted;
	}

	/// <summary>
	/// The exit code is 0 only when licensed features are usable, in both JSON and text mode.
	/// </summary>
	private static int PrintLicenseState(LicenseState state, bool json)
	{
		if (json)
		{
			WriteJson(ToLicenseStateDto(state));
			return state.CanUseLicensedFeatures ? 0 : 1;
		}

		Output.WriteLine(state.Summary);
		// The account, usage, expiry and offline lines are printed only when their data is
		// present.
		if (state.IsActivated && !string.IsNullOrWhiteSpace(state.CustomerEmail))
		{
			Output.WriteLine($"Account: {state.CustomerEmail}");
		}

		if (state.HasConfirmedActivationUsage)
		{
			Output.WriteLine($"Activations: {state.ActivationUsage} of {state.ActivationLimit} used");
		}

		if (state.ExpiresAt.HasValue)
		{
			Output.WriteLine($"Expires: {state.ExpiresAt.Value:yyyy-MM-dd}");
		}

		if (state.IsOffline)
		{
			Output.WriteLine("Status: offline validation using cached entitlement");
		}

		return state.CanUseLicensedFeatures ? 0 : 1;
	}

	/// <summary>
	/// Always returns 1; the error text falls back to the generic license message when null.
	/// </summary>
	private static int PrintLicenseFailure(LicenseState state, string? error, bool json)
	{
		if (json)
		{
			WriteJson(new
			{
				success = false,
				error = error ?? CommandLineLicenseRequiredMessage,
				state = ToLicenseStateDto(state)
			});
		}
		else
		{
			ErrorOutput.WriteLine(error ?? CommandLineLicenseRequiredMessage);
		}

		return 1;
	}

	/// <summary>
	/// Each line reads like "Error: [Target] file:12:5: message"; the target and location parts are
	/// left out when absent.
	/// </summary>
	private static void PrintDiagnostics(IEnumerable<CompilationError> diagnostics)
	{
		foreach (var diagnostic in diagnostics)
		{
			var location = diagnostic.HasLocation
				? $"{diagnostic.DisplaySource}:{diagnostic.DisplayLine}:{diagnostic.DisplayColumn}: "
				: "";
			var target = string.IsNullOrWhiteSpace(diagnostic.Target) ? "" : $"[{diagnostic.Target}] ";
			ErrorOutput.WriteLine($"{diagnostic.SeverityLabel}: {target}{location}{diagnostic.Message}");
		}
	}

	/// <summary>
	/// Severity is lower-cased and the line and column come from the display values, which
	/// AdjustDiagnostics keeps in step with remapping.
	/// </summary>
	private static object ToDiagnosticDto(CompilationError diagnostic) => new
	{
		severity = diagnostic.SeverityLabel.ToLowerInvariant(),
		phase = diagnostic.Phase,
		message = diagnostic.Message,
		target = diagnostic.Target,
		file = diagnostic.File,
		line = diagnostic.DisplayLine,
		column = diagnostic.DisplayColumn
	};

	/// <summary>
	/// The failed stage is null for a successful result, and the AppImage signature is written as
	/// lower-case text when present.
	/// </summary>
	private static object ToPublishResultDto(PublishResult result) => new
	{
		success = result.Success,
		primaryArtifactPath = result.PrimaryArtifactPath,
		failedStage = result.FailedStage?.ToString(),
		errors = result.Errors.Select(ToDiagnosticDto),
		artifacts = result.Artifacts.Select(a => new
		{
			kind = a.Kind,
			path = a.Path,
			rid = a.Rid,
			displayName = a.DisplayName,
			isSigned = a.IsSigned,
			hasAdHocExecutableSignature = a.HasAdHocExecutableSignature,
			isNotarized = a.IsNotarized,
			isStapled = a.IsStapled,
			appImageSignature = a.AppImageSignature?.ToString().ToLowerInvariant(),
			signatureFileName = a.SignatureFileName,
			verifiedChecks = a.VerifiedChecks,
			notes = a.Notes
		})
	};

	/// <summary>
	/// canUseLicensedFeatures and usable carry the same value under two names.
	/// </summary>
	private static object ToLicenseStateDto(LicenseState state) => new
	{
		configured = state.IsConfigured,
		condition = state.Condition.ToString(),
		activated = state.IsActivated,
		canUseLicensedFeatures = state.CanUseLicensedFeatures,
		usable = state.CanUseLicensedFeatures,
		requiresRenewal = state.RequiresRenewal,
		isOffline = state.IsOffline,
		customerEmail = state.CustomerEmail,
		customerName = state.CustomerName,
		status = state.LicenseStatus,
		activationUsage = state.ActivationUsage,
		activationLimit = state.ActivationLimit,
		expiresAt = state.ExpiresAt,
		lastValidatedAt = state.LastValidatedAt,
		studioReleaseDate = state.StudioReleaseDate.ToString("yyyy-MM-dd"),
		summary = state.Summary,
		error = state.FailureReason
	};
	/// <summary>
	/// Pairs the license service with the state it reported. Authorisation comes from that state,
	/// and callers treat null as unlicensed; transient scopes also hold the key and instance id
	/// needed to release a run-only activation.
	/// </summary>
	private sealed record CommandLineLicenseScope(
		ILicenseService Service,
		LicenseState State,
		LicensedFeatureAuthorisation? Authorisation,
		bool IsTransient,
		string? TransientLicenseKey = null,
		string? TransientInstanceId = null)
	{
		public static CommandLineLicenseScope NotTransient(ILicenseService service, LicenseState state) =>
			new(service, state, LicensedFeatureAuthorisation.FromState(state), false);

		public static CommandLineLicenseScope Transient(ILicenseService service, LicenseState state,
			string key, string instanceId) =>
			new(service, state, LicensedFeatureAuthorisation.FromState(state), true,
				key, instanceId);
	}
	/// <summary>
	/// Carries the process exit code to RunAsync, which prints the message and returns that code;
	/// the default is 1.
	/// </summary>
	private sealed class CliUsageException(string message, int exitCode = 1) : Exception(message)
	{
		public int ExitCode { get; } = exitCode;
	}

	/// <summary>
	/// Writes the serialised value as one indented document on Output.
	/// </summary>
	private static void WriteJson(object value)
	{
		var options = JsonOptions;
		Output.WriteLine(JsonSerializer.Serialize(value, options));
	}

	/// <summary>
	/// Writes the message to the error stream and returns the given code, so handlers can return it
	/// directly.
	/// </summary>
	private static int Error(string message, int exitCode = 1)
	{
		ErrorOutput.WriteLine(message);
		return exitCode;
	}

	/// <summary>
	/// Shared by RunAsync and each subcommand to recognise a help request in the first argument.
	/// </summary>
	private static bool IsHelp(string value) =>
		value is "-h" or "--help" or "help";

	/// <summary>
	/// The attribute keeps the verbatim help layout intact; callers decide the exit code, 1 for no
	/// arguments and 0 for an explicit help request.
	/// </summary>
	[SuppressMessage("Style", "IDE0055:Fix formatting", Justification = "Retain layout of console message")]
	private static void PrintHelp()
	{
		Output.WriteLine("""
Telsaren command line tools

Usage:
  telsaren check <solution.telsaren|solution.objosln> [--project <name>] [--backend vm|csharp|auto] [--target-os windows|macos|linux] [--strict] [--json]
  telsaren validate <solution.telsaren|solution.objosln> [--json]
  telsaren source-add <solution.objosln> --file <path> (--shared | --project <name>) [--scope application|test] [--namespace <name>] [--json]
  telsaren source-undo <solution.objosln> [--receipt <id>]
  telsaren test <solution.telsaren|solution.objosln> [--project <name-or-id>] [options]
  telsaren build <solution.telsaren|solution.objosln> [--project <name>] [--rid <rid>] [--output <dir>]
  telsaren publish <solution.telsaren|solution.objosln> [--project <name>] [--rid <rid>] [--output <dir>] [--windows-format <msix|folder|zip>] [--linux-format <appimage|portable>]
  telsaren license status
  telsaren license activate --key-env <env-var>
  telsaren license deactivate

Build, publish, and check require a valid Telsaren Studio license. Testing is
available without a license. Use
--license-key-env, --license-key-file, or --license-key-stdin for
non-interactive CI activation.
""");
	}

	private static int PrintLicenseHelp()
	{
		Output.WriteLine("""
Usage:
  telsaren license status [--force] [--json]
  telsaren license activate (--key-env <env-var> | --key-file <path> | --key-stdin) [--json]
  telsaren license deactivate [--json]
""");
		return 0;
	}

	private static int PrintCheckHelp()
	{
		Output.WriteLine("""
Usage:
  telsaren check <solution.telsaren|solution.objosln> [--project <name>] [--strict] [--json]

Checks compilation and type analysis without producing build artifacts.
Reports structural issues across the entire solution. Pass --strict to
fail before compilation if the solution cannot be safely saved.

Runtime backend:
  --backend <backend>  vm, csharp, or auto (default: auto; follows Project Settings, otherwise VM)

Target operating system:
  --target-os <os>     windows, macos, or linux (default: this machine's OS).
                       Selects the TargetWindows/TargetMacOS/TargetLinux
                       conditional-compilation branches that are checked.

License options:
  --license-key-env <env-var>
  --license-key-file <path>
  --license-key-stdin
  --force-license-refresh

This command requires a valid Telsaren Studio license.
""");
		return 0;
	}

	private static int PrintTestHelp()
	{
		Output.WriteLine("""
Usage:
  telsaren test <solution.telsaren|solution.objosln> [options]

Options:
  --project <name-or-id>  Run one project (default: current project)
  --backend <backend>    vm, csharp, or auto (default: auto; follows Project Settings, otherwise VM)
  --all-projects          Run every project in the solution
  --filter <glob>         Match QualifiedClass.TestMethod; repeatable
  --list                  Compile and list tests without running them
  --fail-fast             Stop after the first unsuccessful test
  --timeout <duration>    Per-test timeout, for example 10s or 2m
  --require-tests         Fail when no tests are selected
  --verbose               Include captured output
  --json                  Write one versioned JSON document to stdout
  --junit <path>          Atomically write JUnit-style XML

Exit codes: 0 success, 1 test failure, 2 usage/selection, 3 compilation,
4 Test Host infrastructure, 130 cancellation. No Studio license is required.
""");
		return 0;
	}
	/// <summary>
	/// Publish has its own text covering the package formats; build shares the generic text with
	/// the command name inserted.
	/// </summary>
	private static int PrintPackageHelp(string command)
	{
		if (command == "publish")
		{
			Output.WriteLine("""
Usage:
  telsaren publish <solution.telsaren|solution.objosln> [--project <name>] [--rid <rid>] [--output <dir>] [--windows-format <msix|folder|zip>] [--linux-format <appimage|portable>] [--json]

Runtime backend:
  --backend <backend>  vm, csharp, or auto (default: auto; follows Project Settings, otherwise VM)

Windows output:
  --windows-format <format>  msix, folder, or zip
  MSIX is the desktop default on Windows hosts; other hosts default to zip because only Windows can create the final package.
  Command-line projects accept folder (default) or zip; MSIX is desktop-only.

Linux output:
  --linux-format <format>  appimage or portable
  AppImage is the desktop default on Linux hosts; other hosts default to portable because only Linux can run `appimagetool`.

Mobile output:
  App Store IPA, archive and external native symbols on a qualified Mac.
  --rid ios-arm64          Optional; other or multiple RIDs are rejected.
  --configuration Release  Publish is Release-only, with debugging excluded.
  --signing-identity <sha1>       Select a local Apple Distribution identity.
  --provisioning-profile <uuid>  Select a local App Store provisioning profile.
  Export does not upload or submit the app to Apple.

License options:
  --license-key-env <env-var>
  --license-key-file <path>
  --license-key-stdin
  --force-license-refresh

--rid may be passed more than once. When omitted, the solution's configured
target RIDs are used. This command requires a valid Telsaren Studio license.
""");
		return 0;
		}
		Output.WriteLine($"""
Usage:
  telsaren {command} <solution.telsaren|solution.objosln> [--project <name>] [--rid <rid>] [--output <dir>] [--json]

Mobile output on a qualified Mac:
  --rid iossimulator-arm64  Simulator app (default when omitted).
  --rid ios-arm64           Development-signed app for registered devices.
  --configuration <Debug|Release>  Release by default.
  --no-debugger             Exclude debugging support from development output.
  --signing-identity <sha1>       Select a local Apple Development identity.
  --provisioning-profile <uuid>  Select a local development provisioning profile.
  Mobile accepts one RID and exports the app plus external native symbols.
  A connected device or booted simulator is not needed for export.

Runtime backend:
  --backend <backend>  vm, csharp, or auto (default: auto; follows Project Settings, otherwise VM)

License options:
  --license-key-env <env-var>
  --license-key-file <path>
  --license-key-stdin
  --force-license-refresh

--rid may be passed more than once. When omitted, the solution's configured
target RIDs are used. This command requires a valid Telsaren Studio license.
""");
		return 0;
	}

	/// <summary>
	/// Only --json is accepted and exactly one solution path is required. The loaded solution is
	/// discarded, and the exit code is 0 only when the structure can be saved.
	/// </summary>
	private static int RunValidate(string[] args)
	{
		if (args.Length == 0 || IsHelp(args[0]))
		{
			return PrintValidateHelp();
		}

		var parsed = ParsedArgs.Parse(args);
		parsed.EnsureOnly([], ["json"]);
		var compatibility = SolutionReader.Assess(
			parsed.RequireSingleOperand("validate requires one solution path."), out _);
		if (parsed.HasFlag("json"))
		{
			WriteJson(ValidationDto(compatibility));
		}
		else if (compatibility.CanWrite)
		{
			Output.WriteLine("Solution structure is valid.");
		}
		else
		{
			PrintStructuralIssues(compatibility);
		}

		return compatibility.CanWrite ? 0 : 1;
	}

	/// <summary>
	/// Only --receipt is accepted, and it must be a non-empty GUID. Without it, Undo is called with
	/// null; the returned backup directory is reported on success.
	/// </summary>
	private static int RunSourceUndo(string[] args)
	{
		if (args.Length == 0 || IsHelp(args[0]))
		{
			return PrintSourceUndoHelp();
		}

		var parsed = ParsedArgs.Parse(args);
		parsed.EnsureOnly(["receipt"], []);
		var solutionPath = parsed.RequireSingleOperand("source-undo requires one .objosln package path.");
		Guid? receiptIdentifier = null;
		if (parsed.Get("receipt") is { } receipt)
		{
			if (!Guid.TryParse(receipt, out var identifier) || identifier == Guid.Empty)
			{
				throw new CliUsageException("--receipt must be a source update receipt GUID.");
			}

			receiptIdentifier = identifier;
		}

		var backupRoot = SolutionPackageSources.Undo(solutionPath, receiptIdentifier);
		Output.WriteLine($"Source update undone. The added files and receipt are backed up in '{backupRoot}'.");
		return 0;
	}

	/// <summary>
	/// Shared by validate and check, so both report structural issues in the same JSON shape.
	/// </summary>
	private static object ValidationDto(SolutionCompatibility compatibility) => new
	{
		structurallyValid = compatibility.CanWrite,
		access = compatibility.Access.ToString(),
		issues = compatibility.Reasons.Select(reason => new
		{
			document = reason.Document,
			category = reason.Category.ToString(),
			feature = reason.Feature,
			message = reason.Message
		})
	};

	/// <summary>
	/// Prints the access level followed by one line for each reason, all on the error stream.
	/// </summary>
	private static void PrintStructuralIssues(SolutionCompatibility compatibility)
	{
		ErrorOutput.WriteLine($"Solution structure has issues ({compatibility.Access}).");
		foreach (var reason in compatibility.Reasons)
		{
			ErrorOutput.WriteLine(reason.ToString());
		}
	}

	private static int PrintValidateHelp()
	{
		Output.WriteLine("""
Usage
  telsaren validate <solution.telsaren|solution.objosln> [--json]

Validates solution structure and persistence contracts across every project,
including test sources. Exits with 1 when the solution cannot be saved safely.
Does not compile source, modify the solution, or require a Studio licence.
""");
		return 0;
	}

	private static int PrintSourceAddHelp()
	{
		Output.WriteLine("""
Usage
  telsaren source-add <solution.objosln> --file <path> (--shared | --project <name>)
      [--scope application|test] [--namespace <name>] [--json]

Copies a single authored Class, Module, Interface or Enum into a valid
package and creates its metadata with a new identity. Shared sources use
application scope. Designer-backed sources are added in Studio.
""");
		return 0;
	}
	private static int PrintSourceUndoHelp()
	{
		Output.WriteLine("""
Usage
  telsaren source-undo <solution.objosln> [--receipt <id>]

Undoes an interrupted source update, or an identified completed update.
Moves verified additions into a local backup. Edited files are protected.
""");
		return 0;
	}

	/// <summary>
	/// Locks on the writer itself so that concurrent reports don't interleave lines.
	/// </summary>
	private sealed class ExportProgress(TextWriter writer) : IProgress<string>
	{
		public void Report(string value)
		{
			lock (writer) {
				writer.WriteLine(value);
			}
		}
	}

	/// <summary>
	/// Options and flags are stored case-insensitively. An option keeps every value in order, a
	/// flag is just present or absent, and arguments not starting with "--" are operands.
	/// </summary>
	private sealed class ParsedArgs
	{
		private readonly Dictionary<string, List<string>> _options =
			new(StringComparer.OrdinalIgnoreCase);
		private readonly HashSet<string> _flags = new(StringComparer.OrdinalIgnoreCase);

		public List<string> Operands { get; } = [];

		/// <summary>
		/// Whether a name is a flag comes from one fixed list shared by all commands. Example:
		/// "sln.objosln --rid linux-x64 --json" gives operand "sln.objosln", option rid with
		/// "linux-x64" and flag json.
		/// </summary>
		public static ParsedArgs Parse(string[] args, int usageExitCode = 1)
		{
			var parsed = new ParsedArgs();
			for (var i = 0; i < args.Length; i++)
			{
				var arg = args[i];
				if (!arg.StartsWith("--", StringComparison.Ordinal))
				{
					parsed.Operands.Add(arg);
					continue;
				}

				// Single-dash arguments such as "-h" never reach this point; they were kept as
				// operands.
				var name = arg[2..];
				string? value = null;
				var equals = name.IndexOf('=');
				if (equals >= 0)
				{
					value = name[(equals + 1)..];
					name = name[..equals];
				}

				if (IsFlagOption(name))
				{
					// "--json=true" is rejected, because flags can't take a value.
					if (value is not null)
					{
						throw new CliUsageException($"Option --{name} does not take a value.", usageExitCode);
					}

					parsed._flags.Add(name);
					continue;
				}

				if (value is null)
				{
					// A separate value may not start with "--", so "--output --json" fails;
					// "--output=--x" is still accepted through the equals form.
					if (i + 1 >= args.Length || args[i + 1].StartsWith("--", StringComparison.Ordinal))
					{
						throw new CliUsageException($"Option --{name} requires a value.", usageExitCode);
					}

					value = args[++i];
				}

				if (!parsed._options.TryGetValue(name, out var values))
				{
					values = [];
					parsed._options[name] = values;
				}

				values.Add(value);
			}

			return parsed;
		}

		/// <summary>
		/// Returns the first operand and ignores the rest.
		/// </summary>
		public string RequireOperand(string message, int exitCode = 1) =>
			Operands.FirstOrDefault() ?? throw new CliUsageException(message, exitCode);

		/// <summary>
		/// Fails when there are zero or several operands, e.g. two solution paths.
		/// </summary>
		public string RequireSingleOperand(string message, int exitCode = 1)
		{
			if (Operands.Count != 1) {
				throw new CliUsageException(message, exitCode);
			}

			return Operands[0];
		}

		/// <summary>
		/// Only the alphabetically first unknown name is reported, as "Unknown option --name", with
		/// the caller's exit code.
		/// </summary>
		public void EnsureOnly(
			IReadOnlyCollection<string> allowedOptions,
			IReadOnlyCollection<string> allowedFlags,
			int exitCode = 1)
		{
			var allowedOptionSet = allowedOptions.ToHashSet(StringComparer.OrdinalIgnoreCase);
			var allowedFlagSet = allowedFlags.ToHashSet(StringComparer.OrdinalIgnoreCase);
			var unknown = _options.Keys.Where(option => !allowedOptionSet.Contains(option))
				.Concat(_flags.Where(flag => !allowedFlagSet.Contains(flag)))
				.OrderBy(value => value, StringComparer.OrdinalIgnoreCase)
				.FirstOrDefault();
			if (unknown is not null)
			{
				throw new CliUsageException($"Unknown option --{unknown}.", exitCode);
			}
		}

		public bool HasFlag(string name) => _flags.Contains(name);

		public bool Has(string name) => _options.ContainsKey(name);

		/// <summary>
		/// The last value wins: "--project A --project B" gives "B", while GetAll returns both in
		/// order.
		/// </summary>
		public string? Get(string name) =>
			_options.TryGetValue(name, out var values) && values.Count > 0 ? values[^1] : null;

		public IReadOnlyList<string> GetAll(string name) =>
			_options.TryGetValue(name, out var values) ? values : [];

		/// <summary>
		/// Any name not in this list is parsed as an option that requires a value.
		/// </summary>
		private static bool IsFlagOption(string option) =>
			option is "json" or "list" or "strict"
			or "shared" or "force" or "force-license-refresh"
			or "include-cross-host" or "all-projects" or "fail-fast" or "key-stdin"
			or "require-tests" or "verbose" or "keep-test-temp" or "no-color"
			or "no-debugger"
			or "license-key-stdin";
	}
}
