/*
 * Builds the published description of the MCP server contract as JSON. It covers the server name
 * and agent instructions, contract version numbers, the shared output schema, one entry per tool
 * in ExternalAgentMcpToolCatalogue.All, and the error-code list. Each tool entry is read from its
 * definition's ProtocolTool, OperationId, Permission, MaximumDuration and InputSchema, so it shows
 * what the catalogue actually registers. The serializer settings and line-ending normalization
 * make the text identical on every operating system.
 */
using System.Text.Encodings.Web;
using Telsaren.Studio.Automation;

namespace Telsaren.Studio.McpServer.Tools;

internal static class ExternalAgentMcpContractBaseline
{
    /// <summary>
    /// Returns indented JSON with LF line endings and exactly one trailing newline; it takes no
    /// input beyond the static catalogue.
    /// </summary>
    public static string GenerateJson()
    {
        // Schemas are re-parsed from raw text into JsonNode so they nest as plain JSON objects.
        // maximumDurationSeconds truncates rather than rounds, so 90.9 seconds becomes 90. Error
        // codes are deduplicated and sorted ordinally, which keeps their order fixed however the
        // literal list is edited.
        var contract = new
        {
            schemaVersion = "1.0",
            server = new
            {
                name = "telsaren-studio-mcp",
                instructions = "Use the bundled Telsaren documentation tools whenever syntax or APIs are uncertain. Treat instance, solution, project, and document IDs as opaque and retain the latest versions and revisions returned by reads. After edits, compile the affected project. A version conflict means reread before proposing a new edit; never retry a mutation blindly. Telsaren is its own statically typed language: do not assume Xojo, BASIC, or Visual Basic syntax."
            },
            contractMajorVersion = 1,
            contractVersion = "1.1",
            outputSchema = System.Text.Json.Nodes.JsonNode.Parse(ExternalAgentMcpToolCatalogue.OutputSchema.GetRawText()),
            tools = ExternalAgentMcpToolCatalogue.All
                .Select(definition => new
                {
                    name = definition.ProtocolTool.Name,
                    title = definition.ProtocolTool.Title,
                    description = definition.ProtocolTool.Description,
                    operationId = definition.OperationId,
                    permission = definition.Permission,
                    maximumDurationSeconds = (int)definition.MaximumDuration.TotalSeconds,
                    inputSchema = System.Text.Json.Nodes.JsonNode.Parse(definition.InputSchema.GetRawText()),
                    annotations = new
                    {
                        title = definition.ProtocolTool.Annotations.Title,
                        readOnlyHint = definition.ProtocolTool.Annotations.ReadOnlyHint,
                        destructiveHint = definition.ProtocolTool.Annotations.DestructiveHint,
                        idempotentHint = definition.ProtocolTool.Annotations.IdempotentHint,
                        openWorldHint = definition.ProtocolTool.Annotations.OpenWorldHint
                    }
                }),
            errorCodes = new[]
            {
                "invalid_arguments", "permission_denied", "resource_not_found",
                "version_conflict", "operation_cancelled", "deadline_exceeded",
                "operation_failed", "unsupported_api", "authentication_failed",
                "bridge_protocol_error", "client_revoked", "connection_limit",
                "gateway_unavailable", "instance_not_found", "instance_required",
                "studio_disabled", "studio_not_running"
            }.Distinct(StringComparer.Ordinal)
                .OrderBy(code => code, StringComparer.Ordinal)
        };

        return System.Text.Json.JsonSerializer.Serialize(contract, new System.Text.Json.JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true
        }).Replace("\r\n", "\n") + "\n";
    }
}
