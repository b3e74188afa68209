// Stand-in for the C# ("compiled operation") backend. It generates no runnable code: it writes the declarations
// as C# type outlines, refusing a type or method name that is a C# keyword, and writes the test image that the
// stand-in test host runs (each test's body lines).
using System.Text;
using Telsaren.Compiler;
using Telsaren.Studio.Services;
using Telsaren.Testing;

namespace Telsaren.CompiledRuntime;

public enum CompiledInstrumentation { Disabled }

public sealed class CompiledOperationException(IReadOnlyList<CompilationError> errors)
	: Exception(string.Join(Environment.NewLine, errors.Select(error => error.Message)))
{
	public IReadOnlyList<CompilationError> Errors { get; } = errors;
}

public static class CompiledOperationCompiler
{
	private static readonly HashSet<string> Keywords = [.. """
		abstract as base bool break byte case catch char checked class const continue decimal default delegate do double
		else enum event explicit extern false finally fixed float for foreach goto if implicit in int interface internal is
		lock long namespace new null object operator out override params private protected public readonly ref return
		sbyte sealed short sizeof stackalloc static string struct switch this throw true try typeof uint ulong unchecked
		unsafe ushort using virtual void volatile while
		""".Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)];

	/// <summary>The C# outline of the programme; names C# cannot take are reported together.</summary>
	public static string Build(Programme programme, CompiledInstrumentation instrumentation)
	{
		var errors = new List<CompilationError>();
		var code = new StringBuilder($"// instrumentation: {instrumentation}\n");
		foreach (var declaration in programme.Declarations)
		{
			Check(declaration.Name, declaration.File, declaration.Line, 1);
			var typeKind = declaration.Kind switch { "Module" => "static class", "Interface" => "interface", "Enum" => "enum", _ => "class" };
			code.Append($"public {typeKind} {declaration.Name}\n{{\n");
			foreach (var method in declaration.Methods)
			{
				Check(method.Name, declaration.File, method.Line, method.Column);
				code.Append($"\tpublic void {method.Name}() {{ }}\n");
			}

			code.Append("}\n");
		}

		return errors.Count == 0 ? code.ToString() : throw new CompiledOperationException(errors);

		void Check(string name, string file, int line, int column)
		{
			if (Keywords.Contains(name))
			{
				errors.Add(new CompilationError("C# backend", $"`{name}` is a C# keyword and cannot be used as a name with the C# backend.",
					file, line, column) { Target = "csharp" });
			}
		}
	}

	/// <summary>Writes the selected project's test image to a temporary folder for the test host.</summary>
	public static async Task<TestSnapshotBundle> CreateTestSnapshotAsync(TestCompilationSnapshot snapshot, OperationBackend backend,
		CancellationToken cancellationToken = default)
	{
		if (backend == OperationBackend.CSharp && snapshot.Programme is not null)
		{
			Build(snapshot.Programme, CompiledInstrumentation.Disabled);
		}

		var directory = Directory.CreateTempSubdirectory("telsaren-test-").FullName;
		var image = new StringBuilder();
		foreach (var (id, body) in snapshot.TestBodies)
		{
			image.Append($"test {id}\n");
			foreach (var line in body)
			{
				image.Append($"  {line}\n");
			}
		}

		var path = Path.Combine(directory, "tests.image");
		await File.WriteAllTextAsync(path, image.ToString(), cancellationToken).ConfigureAwait(false);
		return new TestSnapshotBundle(snapshot.Project.Id, snapshot.Project.Name, backend, directory, path);
	}
}

/// <summary>A project's test image on disk; disposing removes it unless the run asked to keep it.</summary>
public sealed class TestSnapshotBundle(string projectId, string projectName, OperationBackend backend, string directory,
	string imagePath) : IAsyncDisposable
{
	public string ProjectId { get; } = projectId;
	public string ProjectName { get; } = projectName;
	public OperationBackend Backend { get; } = backend;
	public string Directory { get; } = directory;
	public string ImagePath { get; } = imagePath;
	public bool Keep { get; set; }

	public ValueTask DisposeAsync()
	{
		if (!Keep && System.IO.Directory.Exists(Directory))
		{
			System.IO.Directory.Delete(Directory, recursive: true);
		}

		return ValueTask.CompletedTask;
	}
}

public static class CompiledPublishCompiler
{
	/// <summary>Adds the C# outline of the request's sources to the request; the backend's refusals stop it.</summary>
	public static PublishRequest Prepare(PublishRequest request)
	{
		var sourceByFile = request.Sources.Where(File.Exists).ToDictionary(file => file, File.ReadAllText);
		var result = MultiFileCompiler.Compile(request.Sources, sourceByFile, new Dictionary<string, List<NestedSourceSegment>>(),
			request.BuiltInApiCatalog, CompilationOptions.ReleaseBuild, request.EventHandlerSources,
			request.WebLayoutDiagnostics);
		if (result.Programme is null)
		{
			throw new CompiledOperationException(result.Errors);
		}

		var generated = Path.Combine(request.OutputDirectory, "obj", "Programme.g.cs");
		Directory.CreateDirectory(Path.GetDirectoryName(generated)!);
		File.WriteAllText(generated, CompiledOperationCompiler.Build(result.Programme, CompiledInstrumentation.Disabled));
		return request with { Sources = [.. request.Sources, generated] };
	}
}
