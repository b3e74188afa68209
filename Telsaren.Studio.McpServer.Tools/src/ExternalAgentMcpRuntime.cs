/*
 * Bridges MCP tool calls to Studio automation operations. ExternalAgentMcpTool receives a call,
 * copies its arguments, runs the definition's envelope check and then hands the arguments to
 * ExternalAgentMcpRuntime. Tools with no OperationId list instances; all other tools run their
 * operation. ExternalAgentMcpToolDefinition holds a tool's name, permission, duration and JSON
 * input schema. It checks arguments against that schema and turns them into the typed parameter
 * record for its operation. Any argument fault raises ExternalAgentToolArgumentException, and
 * InvokeAsync turns it and other exceptions into a failed response body instead of letting them
 * escape.
 */
using System.Text.Json;
using Telsaren.Studio.Automation;
using Telsaren.Studio.Automation.Operations;
using Telsaren.Studio.McpServer.Gateway;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;

namespace Telsaren.Studio.McpServer.Tools;

/// <summary>
/// One registered MCP tool; each instance pairs a definition with the shared runtime that performs
/// the call.
/// </summary>
internal sealed class ExternalAgentMcpTool : McpServerTool
{
    private readonly ExternalAgentMcpToolDefinition definition;
    private readonly ExternalAgentMcpRuntime runtime;

    public ExternalAgentMcpTool(
        ExternalAgentMcpToolDefinition definition,
        ExternalAgentMcpRuntime runtime)
    {
        this.definition = definition;
        this.runtime = runtime;
    }

    /// <summary>
    /// The protocol-facing description is prebuilt by the definition, so name, schemas and
    /// annotations come from a single place.
    /// </summary>
    public override Tool ProtocolTool => definition.ProtocolTool;

    public override IReadOnlyList<object> Metadata { get; } = [];

    /// <summary>
    /// Always returns a result and never throws. Every failure becomes a response body with Success
    /// false, so IsError reflects both argument errors and operation failures.
    /// </summary>
    public override async ValueTask<CallToolResult> InvokeAsync(
        RequestContext<CallToolRequestParams> request,
        CancellationToken cancellationToken = default)
    {
        // Copies the arguments into an ordinal-keyed dictionary; a missing argument object becomes
        // an empty one, so later lookups never see null.
        IReadOnlyDictionary<string, JsonElement> arguments =
            request.Params?.Arguments is null
                ? new Dictionary<string, JsonElement>()
                : new Dictionary<string, JsonElement>(request.Params.Arguments, StringComparer.Ordinal);
        ExternalAgentToolResponseBody response;
        try
        {
            // Runs before any runtime call, so unknown or missing top-level arguments and a
            // malformed instanceId are rejected without reaching Studio.
            definition.ValidateArguments(arguments);
            // A definition with no OperationId is the instance-listing tool; every other tool goes
            // through the runtime's generic invocation.
            response = definition.OperationId is null
                ? await runtime.ListInstancesAsync(cancellationToken)
                : await runtime.InvokeAsync(definition, arguments, cancellationToken);
        }
        catch (ExternalAgentMcpException exception)
        {
            // Runtime failures keep their own status, code, message and result, so the caller sees
            // the specific error code.
            response = ExternalAgentToolResponseBody.Failed(
                null,
                exception.Status,
                exception.Code,
                exception.Message,
                exception.Result);
        }
        catch (ExternalAgentToolArgumentException exception)
        {
            // Argument faults use invalid_arguments as both status and code, and pass the
            // validator's message through.
            response = ExternalAgentToolResponseBody.Failed(
                null,
                "invalid_arguments",
                "invalid_arguments",
                exception.Message);
        }
        catch (OperationCanceledException)
        {
            // Catches any cancellation raised during validation or the runtime call, not only one
            // from this token, and reports operation_cancelled.
            response = ExternalAgentToolResponseBody.Failed(
                null,
                "cancelled",
                "operation_cancelled",
                "The MCP tool call was cancelled.");
        }
        catch
        {
            // Any other exception gets a fixed generic message, so exception details never reach
            // the MCP client.
            response = ExternalAgentToolResponseBody.Failed(
                null,
                "failed",
                "operation_failed",
                "The Telsaren Studio MCP server could not complete the request.");
        }

        // The same body is sent twice: as structured JSON matching the output schema and as
        // serialized text, both with AutomationJson.Options.
        return new CallToolResult
        {
            IsError = !response.Success,
            StructuredContent = System.Text.Json.JsonSerializer.SerializeToElement(
                response,
                AutomationJson.Options),
            Content = [new TextContentBlock
            {
                Text = System.Text.Json.JsonSerializer.Serialize(response, AutomationJson.Options)
            }]
        };
    }
}

/// <summary>
/// Raised for every argument fault found here; InvokeAsync maps it to invalid_arguments.
/// </summary>
internal sealed class ExternalAgentToolArgumentException(string message) : Exception(message);

/// <summary>
/// Describes one tool: its protocol metadata, its input schema and how its arguments become
/// operation parameters.
/// </summary>
internal sealed class ExternalAgentMcpToolDefinition
{
    public ExternalAgentMcpToolDefinition(
        string name,
        string title,
        string description,
        string? operationId,
        string permission,
        TimeSpan maximumDuration,
        bool readOnly,
        bool openWorld,
        JsonElement inputSchema)
    {
        Name = name;
        OperationId = operationId;
        Permission = permission;
        MaximumDuration = maximumDuration;
        InputSchema = inputSchema;
        // The description gains a permission suffix; for example "EditDocuments" adds " Studio
        // permission: Edit documents.". Hints come from readOnly alone, so any tool that is not
        // read-only is marked destructive and not idempotent.
        ProtocolTool = new Tool
        {
            Name = name,
            Title = title,
            Description = description +
                " Studio permission: " + PermissionLabel(permission) + ".",
            InputSchema = inputSchema,
            OutputSchema = ExternalAgentMcpToolCatalogue.OutputSchema,
            Annotations = new ToolAnnotations
            {
                Title = title,
                ReadOnlyHint = readOnly,
                DestructiveHint = !readOnly,
                IdempotentHint = readOnly,
                OpenWorldHint = openWorld
            }
        };
    }

    public string Name { get; }
    public string? OperationId { get; }
    public string Permission { get; }
    public TimeSpan MaximumDuration { get; }
    public JsonElement InputSchema { get; }
    public Tool ProtocolTool { get; }

    /// <summary>
    /// Checks the envelope again and then builds the operation's parameter record by tool name.
    /// Each field is range-checked while it is read, so the first bad value throws. Defaults fill
    /// absent optional values, such as maxResults 5 or maxCharacters 4,000.
    /// </summary>
    public JsonElement CreateGatewayParameters(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        ValidateEnvelope(arguments);
        // An unlisted tool name throws, so adding a tool to the catalogue also needs a case here.
        // Tools with no arguments get an empty parameter record.
        object parameters = Name switch
        {
            "telsaren_studio_get_info" => new StudioGetInfoParameters(),
            "telsaren_docs_search" => new DocumentationSearchParameters(
                RequiredString(arguments, "query", 500),
                OptionalInt32(arguments, "maxResults", 5, 1, 10)),
            "telsaren_docs_read" => new DocumentationReadSectionParameters(
                RequiredString(arguments, "sectionId", 500),
                OptionalInt32(arguments, "offset", 0, 0, int.MaxValue),
                OptionalInt32(arguments, "maxCharacters", 4_000, 1, 8_000)),
            "telsaren_solution_get" => new SolutionGetSnapshotParameters(),
            "telsaren_project_get_active" => new ProjectGetActiveParameters(),
            "telsaren_document_get_text" => new DocumentGetTextParameters(
                RequiredString(arguments, "documentId", 200),
                OptionalRange(arguments, "range")),
            "telsaren_editor_get_context" => new EditorGetContextParameters(),
            "telsaren_diagnostics_list" => new DiagnosticsListParameters(
                OptionalString(arguments, "projectId", 200)),
            "telsaren_project_compile" => new ProjectCompileParameters(
                OptionalString(arguments, "projectId", 200)),
            "telsaren_document_apply_edits" => CreateApplyEdits(arguments),
            "telsaren_document_replace_text" => CreateReplaceText(arguments),
            "telsaren_source_create" => CreateSource(arguments),
            "telsaren_source_move" => new SourceMoveParameters(
                RequiredString(arguments, "documentId", 200),
                RequiredString(arguments, "parentModuleId", 200),
                RequiredInt64(arguments, "expectedSolutionRevision")),
            "telsaren_source_rename" => new SourceRenameParameters(
                RequiredString(arguments, "documentId", 200),
                RequiredString(arguments, "newName", 200),
                RequiredInt64(arguments, "expectedSolutionRevision")),
            "telsaren_editor_open_document" => new EditorOpenDocumentParameters(
                RequiredString(arguments, "documentId", 200),
                OptionalRange(arguments, "revealRange")),
            "telsaren_solution_save" => new SolutionSaveParameters(true),
            _ => throw new ExternalAgentToolArgumentException("The requested MCP tool is not registered.")
        };

        // Serializes under the record's concrete type with the automation JSON options the gateway
        // uses.
        return System.Text.Json.JsonSerializer.SerializeToElement(
            parameters,
            parameters.GetType(),
            AutomationJson.Options);
    }

    /// <summary>
    /// Checks only the top-level shape; field types and ranges are checked later in
    /// CreateGatewayParameters.
    /// </summary>
    public void ValidateArguments(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        ValidateEnvelope(arguments);
    }

    /// <summary>
    /// Reads instanceId as an optional string of at most 100 characters; null or absent yields
    /// null.
    /// </summary>
    public static string? ReadOptionalInstanceId(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        return OptionalString(arguments, "instanceId", 100);
    }

    /// <summary>
    /// The input schema must have a "properties" object; its names are the only top-level arguments
    /// accepted.
    /// </summary>
    private void ValidateEnvelope(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        var properties = InputSchema.GetProperty("properties");
        HashSet<string> propertyNames = properties.EnumerateObject()
            .Select(property => property.Name)
            .ToHashSet(StringComparer.Ordinal);
        // Reports only the first unknown key found in dictionary order.
        string? unknown = arguments.Keys.FirstOrDefault(key => !propertyNames.Contains(key));
        if (unknown is not null)
        {
            throw new ExternalAgentToolArgumentException($"Unknown tool argument '{unknown}'.");
        }

        // The schema's "required" array is optional; each listed name must be present as a key,
        // even if its value is null.
        if (InputSchema.TryGetProperty("required", out var required))
        {
            foreach (var requiredProperty in required.EnumerateArray())
            {
                string propertyName = requiredProperty.GetString()!;
                if (!arguments.ContainsKey(propertyName))
                {
                    throw new ExternalAgentToolArgumentException($"The {propertyName} argument is required.");
                }
            }
        }

        // The value is discarded; the call only throws if instanceId is present but not a valid
        // string.
        ReadOptionalInstanceId(arguments);
    }

    /// <summary>
    /// Builds a batch of 1 to 100 text edits. Each edit is an object with exactly start, length and
    /// newText, and the ranges must not overlap.
    /// </summary>
    private static DocumentApplyEditsParameters CreateApplyEdits(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        if (!arguments.TryGetValue("edits", out var editsElement) ||
            editsElement.ValueKind != JsonValueKind.Array)
        {
            throw new ExternalAgentToolArgumentException("The edits argument must be an array.");
        }

        var edits = new List<Telsaren.Studio.Automation.Models.AutomationTextEdit>();
        foreach (var editElement in editsElement.EnumerateArray())
        {
            // Each edit must be an object with exactly start, length and newText; extra keys are
            // rejected.
            EnsureObjectProperties(editElement, ["start", "length", "newText"], ["start", "length", "newText"]);
            edits.Add(new Telsaren.Studio.Automation.Models.AutomationTextEdit(
                RequiredInt32(editElement, "start"),
                RequiredInt32(editElement, "length"),
                RequiredString(editElement, "newText", 1_048_576, allowBlank: true, allowSourceWhitespace: true)));
        }

        // The count is checked after every element parses, so an empty array fails here and a
        // malformed element fails earlier.
        if (edits.Count is < 1 or > 100)
        {
            throw new ExternalAgentToolArgumentException("The edits array must contain between 1 and 100 edits.");
        }

        // The limit applies to UTF-8 bytes over all edits combined, not characters. For example,
        // 400,000 three-byte characters pass the per-string character limit but total 1,200,000
        // bytes and fail here.
        if (edits.Sum(edit => System.Text.Encoding.UTF8.GetByteCount(edit.NewText)) > 1_048_576)
        {
            throw new ExternalAgentToolArgumentException("Replacement source text exceeds the 1 MiB UTF-8 limit.");
        }

        // Sorting by start and then length places zero-length inserts before longer edits at the
        // same start.
        var sortedEdits = edits.OrderBy(edit => edit.Start).ThenBy(edit => edit.Length).ToArray();
        for (int index = 1; index < sortedEdits.Length; index++)
        {
            // Ranges are half-open. For example, (10,5) then (14,2) fails because 15 > 14, while
            // (10,5) then (15,0) passes. The long cast stops start + length from overflowing int.
            if ((long)sortedEdits[index - 1].Start + sortedEdits[index - 1].Length > sortedEdits[index].Start)
            {
                throw new ExternalAgentToolArgumentException("Document edit ranges must not overlap.");
            }
        }

        // The edits are passed on in the caller's order; the sorted copy only served the overlap
        // check.
        return new DocumentApplyEditsParameters(
            RequiredString(arguments, "documentId", 200),
            RequiredInt64(arguments, "expectedDocumentVersion"),
            [.. edits]);
    }

    /// <summary>
    /// The replacement text may be empty or whitespace, and tabs and line breaks are kept. It is
    /// capped at 1,048,576 characters and separately at 1 MiB of UTF-8.
    /// </summary>
    private static DocumentReplaceTextParameters CreateReplaceText(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        string text = RequiredString(
            arguments,
            "text",
            1_048_576,
            allowBlank: true,
            allowSourceWhitespace: true);
        // The character limit alone can let multibyte text exceed 1 MiB, so bytes are counted too.
        if (System.Text.Encoding.UTF8.GetByteCount(text) > 1_048_576)
        {
            throw new ExternalAgentToolArgumentException("Source text exceeds the 1 MiB UTF-8 limit.");
        }

        return new DocumentReplaceTextParameters(
            RequiredString(arguments, "documentId", 200),
            RequiredInt64(arguments, "expectedDocumentVersion"),
            text);
    }

    /// <summary>
    /// Reads the container, kind, name, namespace, revision and optional initial text, checking
    /// each in that order.
    /// </summary>
    private static SourceCreateParameters CreateSource(
        IReadOnlyDictionary<string, JsonElement> arguments)
    {
        if (!arguments.TryGetValue("container", out var containerElement))
        {
            throw new ExternalAgentToolArgumentException("The container argument is required.");
        }

        // The container must be an object; only scope is required, and projectId, folder and
        // parentModuleId are optional.
        EnsureObjectProperties(containerElement, ["scope", "projectId", "folder", "parentModuleId"], ["scope"]);
        string scopeValue = RequiredString(containerElement, "scope", 20);
        // Matching is case-sensitive, so "Project" is rejected.
        Telsaren.Studio.Automation.Models.AutomationSourceScope scope = scopeValue switch
        {
            "solution" => Telsaren.Studio.Automation.Models.AutomationSourceScope.Solution,
            "project" => Telsaren.Studio.Automation.Models.AutomationSourceScope.Project,
            _ => throw new ExternalAgentToolArgumentException("The container scope must be solution or project.")
        };
        string kindValue = RequiredString(arguments, "kind", 20);
        Telsaren.Studio.Automation.Models.AutomationSourceKind kind = kindValue switch
        {
            "class" => Telsaren.Studio.Automation.Models.AutomationSourceKind.Class,
            "module" => Telsaren.Studio.Automation.Models.AutomationSourceKind.Module,
            "interface" => Telsaren.Studio.Automation.Models.AutomationSourceKind.Interface,
            "enum" => Telsaren.Studio.Automation.Models.AutomationSourceKind.Enum,
            _ => throw new ExternalAgentToolArgumentException("The source kind must be class, module, interface, or enum.")
        };
        // Absent or null text yields null rather than empty, so the record can tell "no text
        // supplied" apart from empty text.
        string? text = OptionalString(arguments, "text", 1_048_576, allowBlank: true, allowSourceWhitespace: true);
        if (text is not null && System.Text.Encoding.UTF8.GetByteCount(text) > 1_048_576)
        {
            throw new ExternalAgentToolArgumentException("Source text exceeds the 1 MiB UTF-8 limit.");
        }

        // Absent folder and namespace become empty strings, while absent projectId and
        // parentModuleId stay null.
        var container = new Telsaren.Studio.Automation.Models.AutomationSourceContainer(
            scope,
            OptionalString(containerElement, "projectId", 200),
            OptionalString(containerElement, "folder", 500, allowBlank: true) ?? string.Empty,
            OptionalString(containerElement, "parentModuleId", 200));

        return new SourceCreateParameters(
            container,
            kind,
            RequiredString(arguments, "name", 200),
            OptionalString(arguments, "namespace", 500, allowBlank: true) ?? string.Empty,
            RequiredInt64(arguments, "expectedSolutionRevision"),
            text);
    }

    /// <summary>
    /// Missing or null yields null; otherwise the value must be an object with exactly start and
    /// length, both nonnegative 32-bit integers.
    /// </summary>
    private static Telsaren.Studio.Automation.Models.AutomationTextRange? OptionalRange(
        IReadOnlyDictionary<string, JsonElement> arguments,
        string name)
    {
        if (!arguments.TryGetValue(name, out var value) || value.ValueKind == JsonValueKind.Null)
        {
            return null;
        }

        EnsureObjectProperties(value, ["start", "length"], ["start", "length"]);
        return new Telsaren.Studio.Automation.Models.AutomationTextRange(
            RequiredInt32(value, "start"),
            RequiredInt32(value, "length"));
    }

    /// <summary>
    /// Top-level required string; an absent key throws here and a null value fails the type check
    /// in ReadString.
    /// </summary>
    private static string RequiredString(
        IReadOnlyDictionary<string, JsonElement> arguments,
        string name,
        int maximumLength,
        bool allowBlank = false,
        bool allowSourceWhitespace = false)
    {
        if (!arguments.TryGetValue(name, out var value))
        {
            throw new ExternalAgentToolArgumentException($"The {name} argument is required.");
        }

        return ReadString(value, name, maximumLength, allowBlank, allowSourceWhitespace, false)!;
    }

    private static string RequiredString(
        JsonElement parent,
        string name,
        int maximumLength,
        bool allowBlank = false,
        bool allowSourceWhitespace = false)
    {
        if (!parent.TryGetProperty(name, out var value))
        {
            throw new ExternalAgentToolArgumentException($"The {name} argument is required.");
        }

        return ReadString(value, name, maximumLength, allowBlank, allowSourceWhitespace, false)!;
    }

    /// <summary>
    /// Absent or JSON null yields null; any other value must pass ReadString.
    /// </summary>
    private static string? OptionalString(
        IReadOnlyDictionary<string, JsonElement> arguments,
        string name,
        int maximumLength,
        bool allowBlank = false,
        bool allowSourceWhitespace = false)
    {
        if (!arguments.TryGetValue(name, out var value) || value.ValueKind == JsonValueKind.Null)
        {
            return null;
        }

        return ReadString(value, name, maximumLength, allowBlank, allowSourceWhitespace, true);
    }

    private static string? OptionalString(
        JsonElement parent,
        string name,
        int maximumLength,
        bool allowBlank = false,
        bool allowSourceWhitespace = false)
    {
        if (!parent.TryGetProperty(name, out var value) || value.ValueKind == JsonValueKind.Null)
        {
            return null;
        }

        return ReadString(value, name, maximumLength, allowBlank, allowSourceWhitespace, true);
    }

    /// <summary>
    /// Accepts only JSON strings. Control characters are rejected, except tab, LF and CR when
    /// allowSourceWhitespace is set. Blank or whitespace-only values are rejected unless allowBlank
    /// is set. Length counts UTF-16 characters.
    /// </summary>
    private static string? ReadString(
        JsonElement element,
        string name,
        int maximumLength,
        bool allowBlank,
        bool allowSourceWhitespace,
        bool optional)
    {
        if (element.ValueKind != JsonValueKind.String)
        {
            throw new ExternalAgentToolArgumentException($"The {name} argument must be a string.");
        }

        string? value = element.GetString();
        bool hasDisallowedControl = value!.Any(character =>
            char.IsControl(character) &&
            (!allowSourceWhitespace || character is not '\t' and not '\n' and not '\r'));
        // Blank, over-length and control-character faults share one message, which does not say
        // which check failed.
        if ((!allowBlank && string.IsNullOrWhiteSpace(value)) ||
            value.Length > maximumLength ||
            hasDisallowedControl)
        {
            // The double-space replace tidies the required form, giving "The name argument must
            // be..." versus "The name argument when supplied must be...".
            string optionalText = optional ? "when supplied" : "";
            throw new ExternalAgentToolArgumentException(
                $"The {name} argument {optionalText} must be a valid string of at most {maximumLength} characters.".Replace("  ", " "));
        }

        return value;
    }

    /// <summary>
    /// Accepts only whole JSON numbers that fit in a long and are at least 0; values such as 1.5 or
    /// -1 are rejected.
    /// </summary>
    private static long RequiredInt64(
        IReadOnlyDictionary<string, JsonElement> arguments,
        string name)
    {
        if (!arguments.TryGetValue(name, out var value) ||
            value.ValueKind != JsonValueKind.Number ||
            !value.TryGetInt64(out long result) ||
            result < 0)
        {
            throw new ExternalAgentToolArgumentException($"The {name} argument must be a nonnegative integer.");
        }

        return result;
    }

    /// <summary>
    /// Same rule for a nested 32-bit field, so 3000000000 is rejected as out of range.
    /// </summary>
    private static int RequiredInt32(JsonElement parent, string name)
    {
        if (!parent.TryGetProperty(name, out var value) ||
            value.ValueKind != JsonValueKind.Number ||
            !value.TryGetInt32(out int result) ||
            result < 0)
        {
            throw new ExternalAgentToolArgumentException($"The {name} argument must be a nonnegative integer.");
        }

        return result;
    }

    /// <summary>
    /// Only an absent key takes the default; an explicit null is not a number and throws. For
    /// maxResults, absent gives 5 and 11 fails with "from 1 to 10".
    /// </summary>
    private static int OptionalInt32(
        IReadOnlyDictionary<string, JsonElement> arguments,
        string name,
        int defaultValue,
        int minimum,
        int maximum)
    {
        if (!arguments.TryGetValue(name, out var value))
        {
            return defaultValue;
        }

        if (value.ValueKind != JsonValueKind.Number ||
            !value.TryGetInt32(out int result) ||
            result < minimum ||
            result > maximum)
        {
            throw new ExternalAgentToolArgumentException(
                $"The {name} argument must be an integer from {minimum} to {maximum}.");
        }

        return result;
    }

    /// <summary>
    /// Checks a nested object's keys: any key outside allowed throws, and each required key must be
    /// present, though its value may be null.
    /// </summary>
    private static void EnsureObjectProperties(
        JsonElement element,
        IReadOnlyCollection<string> allowed,
        IReadOnlyCollection<string> required)
    {
        if (element.ValueKind != JsonValueKind.Object)
        {
            throw new ExternalAgentToolArgumentException("A tool argument object has the wrong type.");
        }

        foreach (var property in element.EnumerateObject())
        {
            if (!allowed.Contains(property.Name, StringComparer.Ordinal))
            {
                throw new ExternalAgentToolArgumentException(
                    $"Unknown nested tool argument '{property.Name}'.");
            }
        }

        foreach (string requiredProperty in required)
        {
            if (!element.TryGetProperty(requiredProperty, out _))
            {
                throw new ExternalAgentToolArgumentException(
                    $"The nested {requiredProperty} argument is required.");
            }
        }
    }

    /// <summary>
    /// Maps permission identifiers to readable labels for tool descriptions; unknown identifiers
    /// pass through unchanged.
    /// </summary>
    private static string PermissionLabel(string permission) => permission switch
    {
        "PairedClient" => "a paired client",
        "ReadWorkspace" => "Read workspace",
        "EditDocuments" => "Edit documents",
        "ChangeStructure" => "Change structure",
        "ControlEditor" => "Control editor",
        "SaveSolution" => "Save solution",
        _ => permission
    };
}
