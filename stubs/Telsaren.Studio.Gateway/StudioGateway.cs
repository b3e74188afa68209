// Stand-in for the Telsaren Studio gateway client (Telsaren.Studio.McpServer.Gateway) and the paired,
// running Studio instances behind it. There is no pairing, authentication or inter-process bridge: each
// workspace folder named in TELSAREN_STUDIO_WORKSPACES is served in-process by a StudioInstance.
using System.Text.Json;

namespace Telsaren.Studio.McpServer.Gateway;

public sealed record StudioInstanceInfo(string InstanceId, string SolutionName, string WorkspaceFolder);

/// <summary>A failure answered by Studio, carrying one of the contract's error codes.</summary>
public sealed class StudioGatewayException(string code, string message, object? detail = null) : Exception(message)
{
    public string Code { get; } = code;
    public JsonElement? Detail { get; } = detail is null ? null : JsonSerializer.SerializeToElement(detail, StudioGateway.Json);
}

public sealed class StudioGateway
{
    /// <summary>Workspace folders, separated by the platform's path separator; unset means no Studio runs.</summary>
    public const string WorkspacesVariable = "TELSAREN_STUDIO_WORKSPACES";

    internal static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        WriteIndented = true
    };

    private readonly List<StudioInstance> instances = [];

    public StudioGateway(IEnumerable<string> workspaceFolders)
    {
        foreach (string folder in workspaceFolders)
        {
            instances.Add(new StudioInstance($"studio-{instances.Count + 1}", Path.GetFullPath(folder)));
        }
    }

    public static StudioGateway FromEnvironment() => new(
        (Environment.GetEnvironmentVariable(WorkspacesVariable) ?? "")
            .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

    public Task<IReadOnlyList<StudioInstanceInfo>> ListInstancesAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult<IReadOnlyList<StudioInstanceInfo>>(
            instances.Where(instance => Directory.Exists(instance.Folder))
                .Select(instance => new StudioInstanceInfo(instance.Id, instance.SolutionName, instance.Folder))
                .ToList());
    }

    /// <summary>Sends one operation with its JSON parameters to an instance and returns its JSON answer.</summary>
    public Task<JsonElement> SendAsync(
        string instanceId,
        string operationId,
        JsonElement parameters,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var instance = instances.FirstOrDefault(candidate => candidate.Id == instanceId)
            ?? throw new StudioGatewayException("instance_not_found", $"No Studio instance '{instanceId}' is running.");
        object answer;
        lock (instance)
        {
            try
            {
                answer = instance.Handle(operationId, parameters);
            }
            catch (IOException exception)
            {
                throw new StudioGatewayException("operation_failed", exception.Message);
            }
        }

        return Task.FromResult(JsonSerializer.SerializeToElement(answer, Json));
    }
}
