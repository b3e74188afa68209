using System.Text.Json.Nodes;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;
using Telsaren.Studio.McpServer.Gateway;

namespace Telsaren.Studio.McpServer.Tools;

internal static class Program
{
    /// <summary>Serves the tools over stdio to the Studio instances named by TELSAREN_STUDIO_WORKSPACES.</summary>
    private static async Task Main()
    {
        var options = CreateServerOptions(new ExternalAgentMcpRuntime(StudioGateway.FromEnvironment()));
        await using var server = ModelContextProtocol.Server.McpServer.Create(new StdioServerTransport(options), options);
        await server.RunAsync();
    }

    /// <summary>
    /// The server's name, version and instructions are those of the exported contract; one tool per
    /// catalogue definition, all on the one runtime.
    /// </summary>
    internal static McpServerOptions CreateServerOptions(ExternalAgentMcpRuntime runtime)
    {
        var contract = JsonNode.Parse(ExternalAgentMcpContractBaseline.GenerateJson())!;
        var options = new McpServerOptions
        {
            ServerInfo = new Implementation
            {
                Name = (string)contract["server"]!["name"]!,
                Version = (string)contract["contractVersion"]!
            },
            ServerInstructions = (string?)contract["server"]!["instructions"],
            ToolCollection = []
        };
        foreach (var definition in ExternalAgentMcpToolCatalogue.All)
        {
            options.ToolCollection.Add(new ExternalAgentMcpTool(definition, runtime));
        }

        return options;
    }
}
