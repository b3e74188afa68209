using System.Text.Json;
using System.Text.Json.Nodes;

namespace Telsaren.Studio.McpServer.Tools;

/// <summary>
/// The tools offered to external agents. Each input schema lists exactly the arguments, and the limits,
/// that the definition's own checks enforce, plus the optional instanceId.
/// </summary>
internal static class ExternalAgentMcpToolCatalogue
{
    private const int SourceLimit = 1_048_576;

    // Declared before All: each definition reads it when it is built.
    public static JsonElement OutputSchema { get; } = JsonSerializer.SerializeToElement(new JsonObject
    {
        ["type"] = "object",
        ["properties"] = new JsonObject
        {
            ["success"] = new JsonObject { ["type"] = "boolean" },
            ["status"] = new JsonObject { ["type"] = "string" },
            ["instanceId"] = new JsonObject { ["type"] = "string" },
            ["result"] = new JsonObject { ["description"] = "The operation's answer, or details of a failure." },
            ["error"] = new JsonObject
            {
                ["type"] = "object",
                ["properties"] = new JsonObject
                {
                    ["code"] = new JsonObject { ["type"] = "string" },
                    ["message"] = new JsonObject { ["type"] = "string" }
                },
                ["required"] = new JsonArray("code", "message")
            }
        },
        ["required"] = new JsonArray("success", "status")
    });

    public static IReadOnlyList<ExternalAgentMcpToolDefinition> All { get; } =
    [
        Tool("telsaren_studio_list_instances", "List Studio instances",
            "Lists the running Telsaren Studio instances with the IDs to pass as instanceId.",
            null, "PairedClient", 5, true),
        Tool("telsaren_studio_get_info", "Get Studio information",
            "Describes a Studio instance and the solution it has open.",
            "studio.getInfo", "PairedClient", 10, true),
        Tool("telsaren_docs_search", "Search documentation",
            "Searches the bundled Telsaren documentation and returns matching section IDs.",
            "documentation.search", "PairedClient", 10, true,
            [("query", Text(500), true), ("maxResults", Integer(1, 10, 5), false)]),
        Tool("telsaren_docs_read", "Read documentation",
            "Reads part of a documentation section found by telsaren_docs_search.",
            "documentation.readSection", "PairedClient", 10, true,
            [("sectionId", Text(500), true), ("offset", Integer(0, int.MaxValue, 0), false),
                ("maxCharacters", Integer(1, 8_000, 4_000), false)]),
        Tool("telsaren_solution_get", "Get solution",
            "Returns the open solution's projects, documents, document versions and solution revision.",
            "solution.getSnapshot", "ReadWorkspace", 15, true),
        Tool("telsaren_project_get_active", "Get active project",
            "Returns the project that is active in the editor.",
            "project.getActive", "ReadWorkspace", 10, true),
        Tool("telsaren_document_get_text", "Get document text",
            "Returns a document's text, or a range of it, with its current version.",
            "document.getText", "ReadWorkspace", 10, true,
            [("documentId", Text(200), true), ("range", Range(), false)]),
        Tool("telsaren_editor_get_context", "Get editor context",
            "Returns the active document, its version, the revealed range and the open documents.",
            "editor.getContext", "ReadWorkspace", 10, true),
        Tool("telsaren_diagnostics_list", "List diagnostics",
            "Lists the compiler diagnostics of one project, or of the whole solution.",
            "diagnostics.list", "ReadWorkspace", 60, true,
            [("projectId", Text(200, optional: true), false)]),
        Tool("telsaren_project_compile", "Compile project",
            "Compiles a project (the active one by default) and reports whether it succeeded and its errors.",
            "project.compile", "ReadWorkspace", 120, true,
            [("projectId", Text(200, optional: true), false)]),
        Tool("telsaren_document_apply_edits", "Apply document edits",
            "Applies 1 to 100 non-overlapping text edits to a document at the expected version.",
            "document.applyEdits", "EditDocuments", 30, false,
            [("documentId", Text(200), true), ("expectedDocumentVersion", Integer(0), true), ("edits", Edits(), true)]),
        Tool("telsaren_document_replace_text", "Replace document text",
            "Replaces the whole text of a document at the expected version.",
            "document.replaceText", "EditDocuments", 30, false,
            [("documentId", Text(200), true), ("expectedDocumentVersion", Integer(0), true),
                ("text", Text(SourceLimit, blank: true), true)]),
        Tool("telsaren_source_create", "Create source",
            "Creates a class, module, interface or enum in the solution, a project or a module.",
            "source.create", "ChangeStructure", 30, false,
            [
                ("container", Object([
                    ("scope", Choice("solution", "project"), true),
                    ("projectId", Text(200, optional: true), false),
                    ("folder", Text(500, optional: true, blank: true), false),
                    ("parentModuleId", Text(200, optional: true), false)]), true),
                ("kind", Choice("class", "module", "interface", "enum"), true),
                ("name", Text(200), true),
                ("namespace", Text(500, optional: true, blank: true), false),
                ("expectedSolutionRevision", Integer(0), true),
                ("text", Text(SourceLimit, optional: true, blank: true), false)]),
        Tool("telsaren_source_move", "Move source",
            "Moves a source into a module.",
            "source.move", "ChangeStructure", 30, false,
            [("documentId", Text(200), true), ("parentModuleId", Text(200), true), ("expectedSolutionRevision", Integer(0), true)]),
        Tool("telsaren_source_rename", "Rename source",
            "Renames a source and the type it declares.",
            "source.rename", "ChangeStructure", 30, false,
            [("documentId", Text(200), true), ("newName", Text(200), true), ("expectedSolutionRevision", Integer(0), true)]),
        Tool("telsaren_editor_open_document", "Open document in editor",
            "Opens a document in the Studio editor and optionally reveals a range.",
            "editor.openDocument", "ControlEditor", 10, false,
            [("documentId", Text(200), true), ("revealRange", Range(), false)]),
        Tool("telsaren_solution_save", "Save solution",
            "Saves the solution and all its documents.",
            "solution.save", "SaveSolution", 60, false)
    ];

    // No tool reaches outside the running Studio, so none is open-world.
    private static ExternalAgentMcpToolDefinition Tool(
        string name, string title, string description, string? operationId, string permission, int seconds, bool readOnly,
        params (string Name, JsonNode Schema, bool Required)[] properties) =>
        new(name, title, description, operationId, permission, TimeSpan.FromSeconds(seconds), readOnly, false,
            JsonSerializer.SerializeToElement(Object([("instanceId", Text(100, optional: true), false), .. properties])));

    private static JsonObject Object((string Name, JsonNode Schema, bool Required)[] properties, bool optional = false)
    {
        var names = new JsonObject();
        foreach (var property in properties)
        {
            names[property.Name] = property.Schema;
        }

        var schema = new JsonObject { ["type"] = Type("object", optional), ["properties"] = names };
        if (properties.Any(property => property.Required))
        {
            schema["required"] = new JsonArray([.. properties.Where(property => property.Required).Select(property => (JsonNode)property.Name)]);
        }

        schema["additionalProperties"] = false;
        return schema;
    }

    // Optional strings and ranges accept null as absent; optional integers do not.
    private static JsonNode Type(string type, bool optional) => optional ? new JsonArray(type, "null") : type;

    private static JsonObject Text(int maximumLength, bool optional = false, bool blank = false)
    {
        var schema = new JsonObject { ["type"] = Type("string", optional) };
        if (!blank)
        {
            schema["minLength"] = 1;
        }

        schema["maxLength"] = maximumLength;
        return schema;
    }

    private static JsonObject Integer(long minimum, long? maximum = null, int? defaultValue = null)
    {
        var schema = new JsonObject { ["type"] = "integer", ["minimum"] = minimum };
        if (maximum is not null)
        {
            schema["maximum"] = maximum;
        }

        if (defaultValue is not null)
        {
            schema["default"] = defaultValue;
        }

        return schema;
    }

    private static JsonObject Choice(params string[] values) =>
        new() { ["type"] = "string", ["enum"] = new JsonArray([.. values.Select(value => (JsonNode)value)]) };

    private static JsonObject Range() => Object(
        [("start", Integer(0, int.MaxValue), true), ("length", Integer(0, int.MaxValue), true)], optional: true);

    private static JsonObject Edits() => new()
    {
        ["type"] = "array",
        ["minItems"] = 1,
        ["maxItems"] = 100,
        ["items"] = Object([("start", Integer(0, int.MaxValue), true), ("length", Integer(0, int.MaxValue), true),
            ("newText", Text(SourceLimit, blank: true), true)])
    };
}
