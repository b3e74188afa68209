// Stand-in for the Telsaren compiler. It does not compile the Telsaren language: it reads each source's
// declaration (Class/Module/Interface/Enum <Name> ... End <Kind>) and its Sub/Function blocks, and reports the
// errors the README lists (unreadable or empty file, missing declaration or End line, a name declared twice).
using System.Text.RegularExpressions;

namespace Telsaren.Compiler;

public sealed record SourceMethod(string Name, int Line, int Column, IReadOnlyList<string> Body);

public sealed record SourceDeclaration(string Kind, string Name, string File, int Line, IReadOnlyList<SourceMethod> Methods);

/// <summary>The declarations of a compilation that had no errors.</summary>
public sealed record Programme(IReadOnlyList<SourceDeclaration> Declarations);

public sealed record CompilationResult(IReadOnlyList<CompilationError> Errors, IReadOnlyList<CompilationError>? Warnings,
	Programme? Programme);

public static partial class TelsarenSource
{
	public static readonly string[] Kinds = ["Class", "Module", "Interface", "Enum", "Window", "WebPage", "MobileScreen"];

	[GeneratedRegex(@"^(\w+)\s+([A-Za-z_]\w*)$")]
	private static partial Regex DeclarationLine();

	[GeneratedRegex(@"^(?:Private\s+|Public\s+)?(Sub|Function)\s+([A-Za-z_]\w*)\s*\(", RegexOptions.IgnoreCase)]
	private static partial Regex MethodLine();

	/// <summary>Reads one source; problems go to <paramref name="errors"/> and give null.</summary>
	public static SourceDeclaration? Parse(string file, string text, List<CompilationError> errors)
	{
		var code = text.Split('\n').Select((line, index) => (Number: index + 1, Raw: line.TrimEnd('\r'), Text: line.Trim()))
			.Where(line => line.Text.Length > 0 && !line.Text.StartsWith('\'') && !line.Text.StartsWith("//")).ToList();
		if (code.Count == 0)
		{
			errors.Add(new CompilationError("Load", "Source file is empty.", file, 0, 0));
			return null;
		}

		var match = DeclarationLine().Match(code[0].Text);
		var kind = match.Success ? Kinds.FirstOrDefault(k => k.Equals(match.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) : null;
		if (kind is null)
		{
			errors.Add(new CompilationError("Parse", "Expected a declaration such as `Class <Name>`.", file, code[0].Number, 1));
			return null;
		}

		var count = errors.Count;
		if (!code[^1].Text.Equals($"End {kind}", StringComparison.OrdinalIgnoreCase) || code.Count == 1)
		{
			errors.Add(new CompilationError("Parse", $"Missing `End {kind}`.", file, code[^1].Number, 1));
		}

		var methods = new List<SourceMethod>();
		(string Name, string Keyword, int Line, int Column, List<string> Body)? open = null;
		foreach (var line in code.Skip(1).SkipLast(1))
		{
			var method = MethodLine().Match(line.Text);
			if (open is { } current && line.Text.Equals($"End {current.Keyword}", StringComparison.OrdinalIgnoreCase))
			{
				methods.Add(new SourceMethod(current.Name, current.Line, current.Column, current.Body));
				open = null;
			}
			else if (method.Success)
			{
				if (open is { } unfinished)
				{
					errors.Add(new CompilationError("Parse", $"Missing `End {unfinished.Keyword}` for {unfinished.Name}.", file, unfinished.Line, unfinished.Column));
				}

				open = (method.Groups[2].Value, method.Groups[1].Value, line.Number,
					line.Raw.Length - line.Raw.TrimStart().Length + 1, []);
			}
			else
			{
				open?.Body.Add(line.Text);
			}
		}

		if (open is { } last)
		{
			errors.Add(new CompilationError("Parse", $"Missing `End {last.Keyword}` for {last.Name}.", file, last.Line, last.Column));
		}

		return errors.Count == count
			? new SourceDeclaration(kind, match.Groups[2].Value, file, code[0].Number, methods) : null;
	}
}

public static class MultiFileCompiler
{
	public static CompilationResult Compile(
		IReadOnlyList<string> sources,
		IReadOnlyDictionary<string, string> sourceByFile,
		IReadOnlyDictionary<string, List<NestedSourceSegment>> nestedSegments,
		IReadOnlyList<string> builtInApiCatalog,
		CompilationOptions compilationOptions,
		IReadOnlyList<string> eventHandlerSources,
		IReadOnlyList<CompilationError> webLayoutDiagnostics)
	{
		var errors = webLayoutDiagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
		var declarations = new List<SourceDeclaration>();
		foreach (var file in sources)
		{
			if (!sourceByFile.TryGetValue(file, out var text))
			{
				errors.Add(new CompilationError("Load", "Cannot read source file.", file, 0, 0));
			}
			else if (TelsarenSource.Parse(file, text, errors) is { } declaration)
			{
				var earlier = declarations.FirstOrDefault(d => d.Name.Equals(declaration.Name, StringComparison.OrdinalIgnoreCase));
				if (earlier is not null)
				{
					errors.Add(new CompilationError("Types", $"`{declaration.Name}` is already declared in {Path.GetFileName(earlier.File)}.",
						file, declaration.Line, 1));
				}

				declarations.Add(declaration);
			}
		}

		return new CompilationResult(errors, [.. webLayoutDiagnostics.Where(d => d.Severity == DiagnosticSeverity.Warning)],
			errors.Count == 0 ? new Programme(declarations) : null);
	}
}
