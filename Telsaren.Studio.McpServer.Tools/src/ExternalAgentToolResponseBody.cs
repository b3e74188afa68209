using System.Text.Json;

namespace Telsaren.Studio.McpServer.Tools;

/// <summary>The body of every tool answer, sent as structured content and as text.</summary>
internal sealed record ExternalAgentToolResponseBody(
    bool Success,
    string Status,
    string? InstanceId,
    JsonElement? Result,
    ExternalAgentToolError? Error)
{
    public static ExternalAgentToolResponseBody Succeeded(string? instanceId, JsonElement result) =>
        new(true, "succeeded", instanceId, result, null);

    public static ExternalAgentToolResponseBody Failed(
        string? instanceId,
        string status,
        string code,
        string message,
        JsonElement? result = null) =>
        new(false, status, instanceId, result, new ExternalAgentToolError(code, message));
}

internal sealed record ExternalAgentToolError(string Code, string Message);

/// <summary>A failure with one of the contract's error codes; Result carries any detail Studio gave.</summary>
internal sealed class ExternalAgentMcpException(
    string status,
    string code,
    string message,
    JsonElement? result = null) : Exception(message)
{
    public string Status { get; } = status;
    public string Code { get; } = code;
    public JsonElement? Result { get; } = result;
}
