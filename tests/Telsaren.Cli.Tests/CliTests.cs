/*
 * End-to-end tests of the TelsarenCli command line, run in process against a private copy of a
 * sample solution. The constructor copies the sample-solution folder from the test output into a
 * fresh temporary folder, and Dispose clears the read-only flag on the solution and deletes that
 * folder. Run swaps the CLI's static output, error and input streams for string buffers before
 * each call and returns the exit code with both texts. The tests cover usage and help, licence
 * refusals, validation, source add and undo, and the test command, whose exit codes separate
 * failed tests, usage errors, compilation errors and a missing test host.
 */
using System.Text.Json;
using Xunit;

// TelsarenCli keeps its writers and seams in static properties, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telsaren.Cli.Tests;

public sealed class CliTests : IDisposable
{
	private const string Refusal = "licensed features cannot be used";
	/// <summary>
	/// xUnit builds a new class instance for each test, so every test gets its own temporary folder
	/// and its own copy of the solution.
	/// </summary>
	private readonly string _folder = Directory.CreateTempSubdirectory("telsaren-cli-").FullName;

	public CliTests()
	{
		// Keeps the relative layout of the sample, so sample-solution/App/Program.tsn would land
		// at <folder>/App/Program.tsn.
		foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "sample-solution"), "*", SearchOption.AllDirectories))
		{
			var target = Path.Combine(_folder, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "sample-solution"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(target)!);
			File.Copy(file, target);
		}
	}

	private string Sln => Path.Combine(_folder, "Sample.objosln");

	public void Dispose()
	{
		// One test leaves the solution read-only; the flag is cleared first so the recursive
		// delete can remove the file.
		File.SetAttributes(Sln, FileAttributes.Normal);
		Directory.Delete(_folder, true);
	}

	private static async Task<(int Code, string Out, string Err)> Run(params string[] args)
	{
		// The CLI reads and writes through static properties, so these are reassigned before every
		// call; the empty reader means any command that reads standard input sees end of input at
		// once.
		var (output, error) = (new StringWriter(), new StringWriter());
		(TelsarenCli.Output, TelsarenCli.ErrorOutput, TelsarenCli.Input) = (output, error, new StringReader(""));
		var code = await TelsarenCli.RunAsync(args);
		return (code, output.ToString(), error.ToString());
	}

	private string Write(string name, string text)
	{
		var path = Path.Combine(_folder, name);
		File.WriteAllText(path, text);
		return path;
	}

	[Fact]
	public async Task VersionAndHelpPrintUsage()
	{
		var version = await Run("version");
		// version exits 0 and prints exactly the line telsaren followed by the build version.
		Assert.Equal((0, $"telsaren {Telsaren.Studio.Services.StudioBuildInfo.Version}"), (version.Code, version.Out.Trim()));
		Assert.Contains("telsaren source-add", (await Run("help")).Out);
		Assert.Contains("--require-tests", (await Run("help", "test")).Out);
		// With no arguments the CLI prints its usage banner to standard output but still exits 1.
		var none = await Run();
		Assert.Equal(1, none.Code);
		Assert.Contains("Telsaren command line tools", none.Out);
		var unknown = await Run("frobnicate");
		// An unknown command goes to standard error with code 1, and help for an unknown command
		// also exits 1.
		Assert.Equal((1, "Unknown command `frobnicate`."), (unknown.Code, unknown.Err.Trim()));
		Assert.Equal(1, (await Run("help", "frobnicate")).Code);
	}

	[Fact]
	public async Task LicenceCommandsReportTheRefusal()
	{
		// No licence is active in these tests, so status exits 1 and the JSON form reports
		// canUseLicensedFeatures as false.
		var status = await Run("license", "status");
		Assert.Equal(1, status.Code);
		Assert.Contains("not licensed", status.Out);
		var json = await Run("license", "status", "--json");
		Assert.False(JsonDocument.Parse(json.Out).RootElement.GetProperty("canUseLicensedFeatures").GetBoolean());

		// A set variable gets activation as far as the licence refusal, while an unset one fails
		// earlier with empty or not set; naming two key sources is refused with only one, and a
		// missing key file with does not exist.
		Environment.SetEnvironmentVariable("TELSAREN_TEST_KEY", "key-123");
		var activate = await Run("license", "activate", "--key-env", "TELSAREN_TEST_KEY");
		Assert.Equal(1, activate.Code);
		Assert.Contains(Refusal, activate.Err);
		Assert.Contains("only one", (await Run("license", "activate", "--key-env", "TELSAREN_TEST_KEY", "--key-stdin")).Err);
		Assert.Contains("empty or not set", (await Run("license", "activate", "--key-env", "TELSAREN_TEST_UNSET")).Err);
		Assert.Contains("does not exist", (await Run("license", "activate", "--key-file", Path.Combine(_folder, "none.txt"))).Err);
		Assert.Equal(1, (await Run("license", "deactivate")).Code);
	}

	[Fact]
	public async Task LicensedCommandsStopAtTheLicence()
	{
		// Each of check, build and publish exits 1 with nothing on standard output, and with
		// --json prints an object whose success is false.
		foreach (var command in new[] { "check", "build", "publish" })
		{
			var text = await Run(command, Sln);
			Assert.Equal((1, ""), (text.Code, text.Out));
			Assert.Contains(Refusal, text.Err);
			var json = await Run(command, Sln, "--json");
			Assert.False(JsonDocument.Parse(json.Out).RootElement.GetProperty("success").GetBoolean());
		}

		// The solution is not read: a path that does not exist still ends at the licence.
		Assert.Contains(Refusal, (await Run("check", Path.Combine(_folder, "missing.objosln"))).Err);
		// An invalid --target-os gets its own usage message instead of the licence refusal, so
		// options are checked before the licence.
		var beos = await Run("check", Sln, "--target-os", "beos");
		Assert.Equal((1, "--target-os must be windows, macos, or linux."), (beos.Code, beos.Err.Trim()));
		Assert.Equal("build requires a solution path.", (await Run("build")).Err.Trim());
	}

	[Fact]
	public async Task InlineLicenceKeyTriesATemporaryActivationOnly()
	{
		Environment.SetEnvironmentVariable("TELSAREN_TEST_KEY", "key-123");
		// The long form reads the key and asks for a temporary activation, which is refused.
		Assert.Contains(Refusal, (await Run("build", Sln, "--license-key-env", "TELSAREN_TEST_KEY")).Err);
		// The unset variable named by --license-key-env is read and fails with empty or not set
		// before any activation is tried.
		Assert.Contains("empty or not set", (await Run("build", Sln, "--license-key-env", "TELSAREN_TEST_UNSET")).Err);
		// The short form alone is no inline key for build, so the unset variable is never read.
		Assert.Contains(Refusal, (await Run("build", Sln, "--key-env", "TELSAREN_TEST_UNSET")).Err);
	}

	[Fact]
	public async Task ValidateListsWhyASolutionCannotBeSaved()
	{
		// The untouched sample validates with code 0 and a single confirmation line.
		var valid = await Run("validate", Sln);
		Assert.Equal((0, "Solution structure is valid."), (valid.Code, valid.Out.Trim()));

		// Appends a project whose type Phone is unknown; the error names the type but says nothing
		// of the rid line beneath it.
		File.AppendAllText(Sln, "project 11111111-2222-3333-4444-555555555555 Phone Pager\n  rid ios-arm64\n");
		var broken = await Run("validate", Sln);
		Assert.Equal(1, broken.Code);
		Assert.Contains("unknown project type `Phone`", broken.Err);
		Assert.DoesNotContain("rid", broken.Err);

		// Restores the original solution text from the output folder and then marks the file
		// read-only, so the JSON report gives access ReadOnly with a read-only message as its
		// first issue.
		File.WriteAllText(Sln, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample-solution", "Sample.objosln")));
		File.SetAttributes(Sln, FileAttributes.ReadOnly);
		var readOnly = await Run("validate", Sln, "--json");
		Assert.Equal(1, readOnly.Code);
		var document = JsonDocument.Parse(readOnly.Out).RootElement;
		Assert.Equal("ReadOnly", document.GetProperty("access").GetString());
		Assert.Contains("read-only", document.GetProperty("issues")[0].GetProperty("message").GetString());
		// validate refuses options it does not know.
		Assert.Equal("Unknown option --strict.", (await Run("validate", Sln, "--strict")).Err.Trim());
	}

	[Fact]
	public async Task SourceAddIsTakenBackBySourceUndo()
	{
		var file = Write("Formatter.tsn", "Class Formatter\n  Function Format(x As Integer) As String\n  End Function\nEnd Class\n");
		var added = await Run("source-add", Sln, "--file", file, "--project", "App", "--namespace", "Sample.Text");
		Assert.Equal(0, added.Code);
		Assert.Contains("Added Class Formatter to App (application scope) as App/Formatter.tsn.", added.Out);
		Assert.Contains("App/Formatter.tsn Sample.Text", File.ReadAllText(Sln));
		// The receipt is the first word after Receipt: in the output, e.g. Receipt: <guid> then
		// more text gives just the GUID.
		var receipt = added.Out.Split("Receipt: ")[1].Split(' ')[0];

		// Undo removes the file from the project folder and from the solution, and keeps a copy
		// under files/App in a backup folder it names in its output.
		var undone = await Run("source-undo", Sln, "--receipt", receipt);
		Assert.Equal(0, undone.Code);
		// The backup folder is the text between the first pair of single quotes in the undo
		// output.
		var backup = undone.Out.Split('\'')[1];
		Assert.True(File.Exists(Path.Combine(backup, "files", "App", "Formatter.tsn")));
		Assert.False(File.Exists(Path.Combine(_folder, "App", "Formatter.tsn")));
		Assert.DoesNotContain("Formatter", File.ReadAllText(Sln));

		// Argument checks: --file is required, exactly one of --shared or --project is needed, and
		// a shared source cannot take the test scope.
		Assert.Equal("source-add requires --file <path>.", (await Run("source-add", Sln, "--shared")).Err.Trim());
		Assert.Contains("exactly one of --shared or --project", (await Run("source-add", Sln, "--file", file, "--shared", "--project", "App")).Err);
		Assert.Contains("application scope", (await Run("source-add", Sln, "--file", file, "--shared", "--scope", "test")).Err);
		// The empty GUID is not accepted as a receipt.
		Assert.Contains("must be a source update receipt GUID", (await Run("source-undo", Sln, "--receipt", Guid.Empty.ToString())).Err);
	}

	[Fact]
	public async Task SourceUpdatesRefuseDesignerSourcesAndProtectEditedFiles()
	{
		// A source that declares a Window is designer-backed and refused by the CLI; with nothing
		// pending, source-undo without a receipt reports no interrupted source update.
		var window = Write("MainWindow.tsn", "Window MainWindow\nEnd Window\n");
		var designer = await Run("source-add", Sln, "--file", window, "--shared");
		Assert.Equal(1, designer.Code);
		Assert.Contains("designer-backed sources are added in Studio", designer.Err);
		Assert.Contains("no interrupted source update", (await Run("source-undo", Sln)).Err);

		// A test-scope class added to App.Tests shows up in test --list under its class and method
		// name.
		var test = Write("ExtraTests.tsn", "Class ExtraTests\n  Sub TestMore()\n  End Sub\nEnd Class\n");
		var added = await Run("source-add", Sln, "--file", test, "--project", "App.Tests", "--scope", "test");
		Assert.Contains("ExtraTests.TestMore", (await Run("test", Sln, "--list")).Out);
		// Editing the added file after the add makes the undo refuse with protected, and the
		// solution still lists the file.
		File.AppendAllText(Path.Combine(_folder, "App.Tests", "ExtraTests.tsn"), "' edited\n");
		var undo = await Run("source-undo", Sln, "--receipt", added.Out.Split("Receipt: ")[1].Split(' ')[0]);
		Assert.Equal(1, undo.Code);
		Assert.Contains("protected", undo.Err);
		Assert.Contains("ExtraTests.tsn", File.ReadAllText(Sln));
	}

	[Fact]
	public async Task TestRunsTheTestProject()
	{
		// The sample's TestSubtract fails, so the full run exits 1 with a FAILED line, while
		// filtering to TestAdd alone exits 0.
		var run = await Run("test", Sln);
		Assert.Equal(1, run.Code);
		Assert.Contains("FAILED Sample.Tests.CalculatorTests.TestSubtract: Subtract(5, 3) should be 2", run.Out);
		Assert.Equal(0, (await Run("test", Sln, "--filter", "*.TestAdd")).Code);
		var list = await Run("test", Sln, "--list");
		// --list prints the project with its test count and then one stable id per line; line
		// endings are normalised so the comparison holds on every platform.
		Assert.Equal((0, "App.Tests (2 tests)\nSample.Tests.CalculatorTests.TestAdd\nSample.Tests.CalculatorTests.TestSubtract"),
			(list.Code, list.Out.Trim().ReplaceLineEndings("\n")));
		var junit = Path.Combine(_folder, "results.xml");
		// --junit writes an XML report whose failure element carries the assertion message.
		await Run("test", Sln, "--junit", junit);
		Assert.Contains("<failure message=\"Subtract(5, 3) should be 2\"", File.ReadAllText(junit));
		// --require-tests turns a filter that matches nothing into exit code 2.
		Assert.Equal(2, (await Run("test", Sln, "--filter", "Nothing*", "--require-tests")).Code);
		// Site is a web project: naming it alone is a usage error with code 2, while
		// --all-projects skips it with a note on standard error and still exits 1 from the failing
		// test.
		var web = await Run("test", Sln, "--project", "Site");
		Assert.Equal((2, "Web projects do not have a V1 test runtime."), (web.Code, web.Err.Trim()));
		var all = await Run("test", Sln, "--all-projects");
		Assert.Equal(1, all.Code);
		Assert.Contains("Skipped Site", all.Err);
	}

	[Fact]
	public async Task TestSeparatesUsageCompilationAndHostFailures()
	{
		// Usage errors exit 2: a --timeout of 10, an unknown option and an unknown backend.
		Assert.Equal(2, (await Run("test", Sln, "--timeout", "10")).Code);
		var strict = await Run("test", Sln, "--strict");
		Assert.Equal((2, "Unknown option --strict."), (strict.Code, strict.Err.Trim()));
		Assert.Equal(2, (await Run("test", Sln, "--backend", "jvm")).Code);

		var junit = Path.Combine(_folder, "out", "results.xml");
		// Index 1 of results is TestSubtract, the same order --list prints.
		var json = await Run("test", Sln, "--json");
		Assert.Equal("Sample.Tests.CalculatorTests.TestSubtract",
			JsonDocument.Parse(json.Out).RootElement.GetProperty("results")[1].GetProperty("stableId").GetString());
		// With several projects each JUnit file is named after its project.
		await Run("test", Sln, "--all-projects", "--junit", junit);
		// With several projects the JUnit path results.xml becomes one file per project,
		// results-App.xml and results-App.Tests.xml, in the same folder.
		Assert.True(File.Exists(Path.Combine(_folder, "out", "results-App.xml")));
		Assert.True(File.Exists(Path.Combine(_folder, "out", "results-App.Tests.xml")));

		// A Sub with no End Sub fails compilation, giving code 3 and the parser's message.
		File.WriteAllText(Path.Combine(_folder, "App.Tests", "CalculatorTests.tsn"), "Class CalculatorTests\n  Sub TestAdd()\nEnd Class\n");
		var broken = await Run("test", Sln);
		Assert.Equal(3, broken.Code);
		Assert.Contains("Missing `End Sub` for TestAdd", broken.Err);
		// This source compiles and passes with the default backend but gives code 3 with --backend
		// csharp.
		File.WriteAllText(Path.Combine(_folder, "App.Tests", "CalculatorTests.tsn"), "Class CalculatorTests\n  Sub TestAdd()\n  End Sub\n  Sub event()\n  End Sub\nEnd Class\n");
		Assert.Equal(0, (await Run("test", Sln)).Code);
		Assert.Equal(3, (await Run("test", Sln, "--backend", "csharp")).Code);

		// Swaps in a resolver that reports no test host, which makes the run exit 4; the finally
		// block restores the real resolver for later tests.
		var resolver = TelsarenCli.TestHostResolver;
		TelsarenCli.TestHostResolver = () => (false, null!, "No test host.");
		try
		{
			Assert.Equal(4, (await Run("test", Sln)).Code);
		}
		finally
		{
			TelsarenCli.TestHostResolver = resolver;
		}
	}
}
