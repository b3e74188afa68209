namespace Telsaren.Compiler;

public enum DiagnosticSeverity { Error, Warning }

public enum CompilationTarget { Full, Tests }

public enum CompilationTargetKind { Cli, Desktop, Web, Worker, Mobile }

public enum CompilationTargetOS { Windows, MacOS, Linux }

public sealed record CompilationOptions
{
	public CompilationTargetKind Target { get; init; }
	public CompilationTargetOS TargetOS { get; init; }

	public static CompilationOptions ReleaseBuild => new();
}

/// <summary>A diagnostic: the phase (or title) that reported it, the message and where it points.</summary>
public sealed record CompilationError(string Phase, string Message, string File, int Line, int Column)
{
	public DiagnosticSeverity Severity { get; init; } = DiagnosticSeverity.Error;
	public string? Target { get; init; }
	public int DisplayLine { get; init; } = Line;
	public int DisplayColumn { get; init; } = Column;
	public string SeverityLabel => Severity.ToString();
	public string DisplaySource => Path.GetFileName(File);
	public bool HasLocation => !string.IsNullOrWhiteSpace(File) && DisplayLine > 0;
}

/// <summary>Lines of a flattened source that came from another file, starting at <paramref name="OriginalLine"/> there.</summary>
public sealed record NestedSourceSegment(int StartLine, int LineCount, string OriginalFile, int OriginalLine);

public static class CompilationSourceMapper
{
	public static (string File, int Line) RemapToOriginalSource(string file, int line,
		IReadOnlyDictionary<string, List<NestedSourceSegment>> nestedSegments)
	{
		if (nestedSegments.TryGetValue(file, out var segments))
		{
			foreach (var segment in segments)
			{
				if (line >= segment.StartLine && line < segment.StartLine + segment.LineCount)
				{
					return (segment.OriginalFile, segment.OriginalLine + line - segment.StartLine);
				}
			}
		}

		return (file, line);
	}
}

/// <summary>The files of one compilation, their text, and what the compiler needs beside them.</summary>
public sealed record CompilationSourceSet(
	IReadOnlyList<string> Sources,
	IReadOnlyDictionary<string, string> RawSourceByFile,
	IReadOnlyDictionary<string, List<NestedSourceSegment>> NestedSegments,
	IReadOnlyList<string> BuiltInApiCatalog,
	IReadOnlyList<string> EventHandlerSources,
	IReadOnlyList<CompilationError> WebLayoutDiagnostics,
	string? WebLayoutManifest);
