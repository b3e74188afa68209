// Stand-in for one running Telsaren Studio instance: it answers the gateway operations from the files of
// one workspace folder. Sources are the folder's *.tel files (a project is a top-level folder listed in the
// *.telsaren solution file; other sources are solution-wide), documentation is docs/*.md, and the compiler
// only checks that every brace block is closed. It grants every Studio permission and runs no Telsaren code.
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Telsaren.Studio.McpServer.Gateway;

internal sealed partial class StudioInstance
{
    private const string SourceExtension = ".tel";
    private readonly Dictionary<string, long> versions = new(StringComparer.Ordinal);
    private readonly List<string> openDocuments = [];
    private readonly string solutionFile;
    private readonly List<string> projects = [];
    private long revision = 1;
    private string? activeDocument;
    private object? revealRange;

    public StudioInstance(string id, string folder)
    {
        Id = id;
        Folder = folder;
        solutionFile = (Directory.Exists(folder)
            ? Directory.EnumerateFiles(folder, "*.telsaren").Order(StringComparer.Ordinal).FirstOrDefault()
            : null) ?? Path.Combine(folder, Path.GetFileName(folder) + ".telsaren");
        if (File.Exists(solutionFile))
        {
            using var solution = JsonDocument.Parse(File.ReadAllText(solutionFile));
            if (solution.RootElement.TryGetProperty("projects", out var names))
            {
                projects.AddRange(names.EnumerateArray().Select(name => name.GetString()!));
            }

            if (solution.RootElement.TryGetProperty("revision", out var saved))
            {
                revision = saved.GetInt64();
            }
        }
    }

    public string Id { get; }
    public string Folder { get; }
    public string SolutionName => Path.GetFileNameWithoutExtension(solutionFile);

    public object Handle(string operation, JsonElement p) => operation switch
    {
        "studio.getInfo" => new
        {
            instanceId = Id,
            product = "Telsaren Studio (stand-in)",
            workspaceFolder = Folder,
            solutionName = SolutionName,
            solutionRevision = revision
        },
        "solution.getSnapshot" => new
        {
            solutionName = SolutionName,
            solutionRevision = revision,
            projects = projects.Select(Project),
            documents = Documents().Select(Describe)
        },
        "project.getActive" => Project(ActiveProject() ?? throw NotFound("The solution has no project.")),
        "document.getText" => GetText(Document(p), Range(p, "range")),
        "editor.getContext" => EditorContext(),
        "documentation.search" => SearchDocs(p.GetProperty("query").GetString()!, p.GetProperty("maxResults").GetInt32()),
        "documentation.readSection" => ReadSection(
            p.GetProperty("sectionId").GetString()!,
            p.GetProperty("offset").GetInt32(),
            p.GetProperty("maxCharacters").GetInt32()),
        "diagnostics.list" => new { diagnostics = Compile(SelectedProject(p)) },
        "project.compile" => CompileProject(SelectedProject(p) ?? ActiveProject() ?? throw NotFound("The solution has no project.")),
        "document.applyEdits" => ApplyEdits(p),
        "document.replaceText" => ReplaceText(p),
        "source.create" => CreateSource(p),
        "source.move" => MoveSource(p),
        "source.rename" => RenameSource(p),
        "editor.openDocument" => OpenDocument(p),
        "solution.save" => Save(),
        _ => throw new StudioGatewayException("unsupported_api", $"Studio does not support the operation '{operation}'.")
    };

    private static StudioGatewayException NotFound(string message) => new("resource_not_found", message);

    private static StudioGatewayException Invalid(string message) => new("invalid_arguments", message);

    private IEnumerable<string> Documents() => Directory
        .EnumerateFiles(Folder, "*" + SourceExtension, SearchOption.AllDirectories)
        .Select(path => Path.GetRelativePath(Folder, path).Replace('\\', '/'))
        .Where(id => !id.StartsWith("docs/", StringComparison.Ordinal) && !id.Split('/').Any(part => part.StartsWith('.')))
        .Order(StringComparer.Ordinal);

    private string? ProjectOf(string documentId) =>
        documentId.Split('/') is [var first, _, ..] && projects.Contains(first) ? first : null;

    private string? ActiveProject() =>
        (activeDocument is null ? null : ProjectOf(activeDocument)) ?? projects.FirstOrDefault();

    private long Version(string documentId) => versions.GetValueOrDefault(documentId, 1);

    private string PathOf(string documentId) => Path.Combine(Folder, documentId);

    private string Document(JsonElement p, string name = "documentId")
    {
        string id = p.GetProperty(name).GetString()!;
        return Documents().Contains(id) ? id : throw NotFound($"No document '{id}' is in the solution.");
    }

    private object Project(string projectId) => new
    {
        projectId,
        name = projectId,
        documentIds = Documents().Where(id => ProjectOf(id) == projectId)
    };

    private object Describe(string id) => new
    {
        documentId = id,
        projectId = ProjectOf(id),
        name = Path.GetFileNameWithoutExtension(id),
        kind = Declaration().Match(File.ReadAllText(PathOf(id))).Groups[1].Value,
        version = Version(id)
    };

    private static (int Start, int Length)? Range(JsonElement p, string name) =>
        p.TryGetProperty(name, out var range) && range.ValueKind == JsonValueKind.Object
            ? (range.GetProperty("start").GetInt32(), range.GetProperty("length").GetInt32())
            : null;

    private static void CheckRange(int textLength, int start, int length)
    {
        if ((long)start + length > textLength)
        {
            throw Invalid($"The range {start}+{length} lies outside the document's {textLength} characters.");
        }
    }

    private object GetText(string id, (int Start, int Length)? range)
    {
        string text = File.ReadAllText(PathOf(id));
        var (start, length) = range ?? (0, text.Length);
        CheckRange(text.Length, start, length);
        return new { documentId = id, version = Version(id), totalLength = text.Length, start, text = text.Substring(start, length) };
    }

    private object EditorContext() => new
    {
        activeDocumentId = activeDocument,
        activeDocumentVersion = activeDocument is null ? (long?)null : Version(activeDocument),
        revealRange,
        activeProjectId = ActiveProject(),
        openDocumentIds = openDocuments
    };

    private object OpenDocument(JsonElement p)
    {
        string id = Document(p);
        if (Range(p, "revealRange") is { } range)
        {
            CheckRange(File.ReadAllText(PathOf(id)).Length, range.Start, range.Length);
            revealRange = new { start = range.Start, length = range.Length };
        }
        else
        {
            revealRange = null;
        }

        if (!openDocuments.Contains(id))
        {
            openDocuments.Add(id);
        }

        activeDocument = id;
        return EditorContext();
    }

    private void CheckVersion(string id, JsonElement p)
    {
        long expected = p.GetProperty("expectedDocumentVersion").GetInt64();
        if (expected != Version(id))
        {
            throw new StudioGatewayException(
                "version_conflict",
                $"Document '{id}' is at version {Version(id)}, not {expected}; reread it before editing.",
                new { documentId = id, currentVersion = Version(id) });
        }
    }

    private void CheckRevision(JsonElement p)
    {
        long expected = p.GetProperty("expectedSolutionRevision").GetInt64();
        if (expected != revision)
        {
            throw new StudioGatewayException(
                "version_conflict",
                $"The solution is at revision {revision}, not {expected}; reread it before changing its structure.",
                new { currentSolutionRevision = revision });
        }
    }

    private object Write(string id, string text)
    {
        File.WriteAllText(PathOf(id), text);
        versions[id] = Version(id) + 1;
        return new { documentId = id, version = versions[id] };
    }

    private object ApplyEdits(JsonElement p)
    {
        string id = Document(p);
        CheckVersion(id, p);
        var text = new StringBuilder(File.ReadAllText(PathOf(id)));
        // Applied from the end so earlier offsets stay valid; the definition has refused overlaps.
        var edits = p.GetProperty("edits").EnumerateArray()
            .Select(edit => (Start: edit.GetProperty("start").GetInt32(), Length: edit.GetProperty("length").GetInt32(), NewText: edit.GetProperty("newText").GetString()!))
            .OrderByDescending(edit => edit.Start).ThenByDescending(edit => edit.Length).ToList();
        edits.ForEach(edit => CheckRange(text.Length, edit.Start, edit.Length));
        edits.ForEach(edit => text.Remove(edit.Start, edit.Length).Insert(edit.Start, edit.NewText));
        return Write(id, text.ToString());
    }

    private object ReplaceText(JsonElement p)
    {
        string id = Document(p);
        CheckVersion(id, p);
        return Write(id, p.GetProperty("text").GetString()!);
    }

    private static string CheckName(string name) =>
        Regex.IsMatch(name, @"^[A-Za-z_]\w*$") ? name : throw Invalid($"'{name}' is not a valid source name.");

    /// <summary>A module's members live in the folder named after the module, beside its file.</summary>
    private string ModuleFolder(string moduleId) =>
        Declaration().Match(File.ReadAllText(PathOf(moduleId))).Groups[1].Value == "module"
            ? moduleId[..^SourceExtension.Length]
            : throw Invalid($"Document '{moduleId}' is not a module.");

    private object CreateSource(JsonElement p)
    {
        var container = p.GetProperty("container");
        string folder = container.GetProperty("folder").GetString()!.Trim('/');
        if (folder.Length > 0 && (Path.IsPathRooted(folder) || folder.Split('/').Any(part => part is "" or "." or "..")))
        {
            throw Invalid($"'{folder}' is not a folder inside the container.");
        }

        string directory;
        if (container.TryGetProperty("parentModuleId", out var module) && module.ValueKind == JsonValueKind.String)
        {
            directory = ModuleFolder(Document(container, "parentModuleId"));
        }
        else if (container.GetProperty("scope").GetString() == "project")
        {
            directory = SelectedProject(container) ?? ActiveProject() ?? throw NotFound("The solution has no project.");
        }
        else
        {
            directory = "";
        }

        CheckRevision(p);
        string name = CheckName(p.GetProperty("name").GetString()!);
        string id = string.Join('/', new[] { directory, folder, name + SourceExtension }.Where(part => part.Length > 0));
        if (File.Exists(PathOf(id)))
        {
            throw new StudioGatewayException("operation_failed", $"The source '{id}' already exists.");
        }

        string ns = p.GetProperty("namespace").GetString()!;
        string text = p.TryGetProperty("text", out var given)
            ? given.GetString()!
            : ns.Length > 0
                ? $"namespace {ns} {{\n{p.GetProperty("kind").GetString()} {name} {{\n}}\n}}\n"
                : $"{p.GetProperty("kind").GetString()} {name} {{\n}}\n";

        Directory.CreateDirectory(Path.GetDirectoryName(PathOf(id))!);
        File.WriteAllText(PathOf(id), text);
        versions[id] = 1;
        return new { documentId = id, version = 1, solutionRevision = ++revision };
    }

    private object Move(string id, string newId)
    {
        if (File.Exists(PathOf(newId)))
        {
            throw new StudioGatewayException("operation_failed", $"The source '{newId}' already exists.");
        }

        Directory.CreateDirectory(Path.GetDirectoryName(PathOf(newId))!);
        File.Move(PathOf(id), PathOf(newId));
        versions[newId] = Version(id);
        versions.Remove(id);
        int open = openDocuments.IndexOf(id);
        if (open >= 0)
        {
            openDocuments[open] = newId;
        }

        activeDocument = activeDocument == id ? newId : activeDocument;
        return new { documentId = newId, previousDocumentId = id, version = Version(newId), solutionRevision = ++revision };
    }

    private object MoveSource(JsonElement p)
    {
        string id = Document(p);
        string directory = ModuleFolder(Document(p, "parentModuleId"));
        if (directory + SourceExtension == id)
        {
            throw Invalid("A module cannot be moved into itself.");
        }

        CheckRevision(p);
        return Move(id, directory + "/" + Path.GetFileName(id));
    }

    private object RenameSource(JsonElement p)
    {
        string id = Document(p);
        string name = CheckName(p.GetProperty("newName").GetString()!);
        CheckRevision(p);
        string text = File.ReadAllText(PathOf(id));
        text = Declaration().Replace(text, match => text[match.Index..match.Groups[2].Index] + name, 1);
        string newId = (Path.GetDirectoryName(id)!.Replace('\\', '/') + "/" + name + SourceExtension).TrimStart('/');
        var moved = Move(id, newId);
        Write(newId, text);
        return moved;
    }

    private object Save()
    {
        File.WriteAllText(solutionFile, JsonSerializer.Serialize(new
        {
            projects,
            revision,
            documents = Documents().Select(id => new { documentId = id, version = Version(id) }),
            openDocumentIds = openDocuments
        }, StudioGateway.Json) + "\n");
        return new { solutionFile = Path.GetFileName(solutionFile), solutionRevision = revision };
    }

    private string? SelectedProject(JsonElement p)
    {
        if (!p.TryGetProperty("projectId", out var value) || value.ValueKind != JsonValueKind.String)
        {
            return null;
        }

        return projects.Contains(value.GetString()!) ? value.GetString() : throw NotFound($"No project '{value.GetString()}' is in the solution.");
    }

    private object CompileProject(string projectId)
    {
        var diagnostics = Compile(projectId);
        return new { projectId, succeeded = diagnostics.Count == 0, errorCount = diagnostics.Count, diagnostics };
    }

    /// <summary>The stand-in compiler: a project's sources with the solution-wide ones, or all sources.</summary>
    private List<object> Compile(string? projectId) => Documents()
        .Where(id => projectId is null || ProjectOf(id) is null || ProjectOf(id) == projectId)
        .SelectMany(id => CheckBlocks(File.ReadAllLines(PathOf(id)))
            .Select(found => (object)new { documentId = id, line = found.Line, severity = "error", message = found.Message }))
        .ToList();

    private static List<(int Line, string Message)> CheckBlocks(string[] lines)
    {
        var open = new Stack<int>();
        var found = new List<(int Line, string Message)>();
        for (int index = 0; index < lines.Length; index++)
        {
            foreach (char character in Regex.Replace(lines[index], "\"[^\"]*\"|//.*", ""))
            {
                if (character == '{')
                {
                    open.Push(index + 1);
                }
                else if (character == '}' && !open.TryPop(out _))
                {
                    found.Add((index + 1, "'}' closes no open block."));
                }
            }
        }

        found.AddRange(open.Reverse().Select(line => (line, "'{' is never closed with '}'.")));
        return found;
    }

    [GeneratedRegex(@"^\s*(class|module|interface|enum)\s+(\w+)", RegexOptions.Multiline)]
    private static partial Regex Declaration();
}
