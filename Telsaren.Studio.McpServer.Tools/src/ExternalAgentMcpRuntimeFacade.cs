using System.Text.Json;
using Telsaren.Studio.Automation;
using Telsaren.Studio.McpServer.Gateway;

namespace Telsaren.Studio.McpServer.Tools;

/// <summary>
/// Chooses the Studio instance for a tool call, sends the definition's operation through the gateway
/// within its maximum duration, and turns failures into the contract's error codes.
/// </summary>
internal sealed class ExternalAgentMcpRuntime(StudioGateway gateway)
{
    public async Task<ExternalAgentToolResponseBody> ListInstancesAsync(CancellationToken cancellationToken)
    {
        var instances = await gateway.ListInstancesAsync(cancellationToken);
        return ExternalAgentToolResponseBody.Succeeded(
            null,
            JsonSerializer.SerializeToElement(new { instances }, AutomationJson.Options));
    }

    public async Task<ExternalAgentToolResponseBody> InvokeAsync(
        ExternalAgentMcpToolDefinition definition,
        IReadOnlyDictionary<string, JsonElement> arguments,
        CancellationToken cancellationToken)
    {
        // Arguments are checked before any instance is chosen, so a bad call never reaches Studio.
        JsonElement parameters = definition.CreateGatewayParameters(arguments);
        string? instanceId = ExternalAgentMcpToolDefinition.ReadOptionalInstanceId(arguments);
        var instances = await gateway.ListInstancesAsync(cancellationToken);
        if (instances.Count == 0)
        {
            throw Failure("studio_not_running", "No Telsaren Studio instance is running.");
        }

        var instance = instanceId is null
            ? instances.Count == 1
                ? instances[0]
                : throw Failure("instance_required", "Several Studio instances are running; pass the instanceId of one.")
            : instances.FirstOrDefault(candidate => candidate.InstanceId == instanceId)
                ?? throw Failure("instance_not_found", $"No running Studio instance has the ID '{instanceId}'.");

        using var deadline = new CancellationTokenSource(definition.MaximumDuration);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, deadline.Token);
        try
        {
            var result = await gateway.SendAsync(instance.InstanceId, definition.OperationId!, parameters, linked.Token);
            return ExternalAgentToolResponseBody.Succeeded(instance.InstanceId, result);
        }
        catch (OperationCanceledException) when (deadline.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
        {
            throw Failure(
                "deadline_exceeded",
                $"Studio did not answer within {definition.MaximumDuration.TotalSeconds} seconds.");
        }
        catch (StudioGatewayException exception)
        {
            throw Failure(exception.Code, exception.Message, exception.Detail);
        }
    }

    private static ExternalAgentMcpException Failure(string code, string message, JsonElement? result = null) =>
        new(code == "invalid_arguments" ? code : "failed", code, message, result);
}
