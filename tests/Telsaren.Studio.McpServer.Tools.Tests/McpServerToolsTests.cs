/*
 * Tests drive the Studio MCP server end to end: each test copies a sample workspace into a
 * temporary folder, builds the server from Program's options over a gateway on those folders, and
 * connects the SDK client to it through two in-memory pipes. Tools are then called by name with
 * JSON argument text. CallAsync checks the envelope of every answer, and Ok and Fails then pick
 * out the result or the error code. The class keeps the temporary folders it made and deletes them
 * in Dispose, which xUnit calls after each test on that test's own instance.
 */
using System.IO.Pipelines;
using System.Text;
using System.Text.Json;
using ModelContextProtocol.Client;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;
using Telsaren.Studio.McpServer.Gateway;
using Xunit;

namespace Telsaren.Studio.McpServer.Tools.Tests;

public sealed class McpServerToolsTests : IDisposable
{
    /// <summary>
    /// Holds every copy made by Workspace, so Dispose can remove them; xUnit builds a fresh
    /// instance per test, so this list holds only the current test's folders.
    /// </summary>
    private readonly List<string> folders = [];

    /// <summary>
    /// Recursive delete removes the copied files along with the folder.
    /// </summary>
    public void Dispose() => folders.ForEach(folder => Directory.Delete(folder, true));

    // The tools change files, so each test works on its own copy of the sample workspace.
    private string Workspace()
    {
        // The sample workspace is expected beside the test assembly in the output directory.
        string source = Path.Combine(AppContext.BaseDirectory, "sample-workspace");
        // A GUID in "N" form (32 hex digits, no dashes) gives each copy its own folder, so tests
        // running in parallel never edit the same files.
        string target = Path.Combine(Path.GetTempPath(), "telsaren-mcp-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
        {
            // Keeps the layout: source/App/Greeter.tel becomes target/App/Greeter.tel.
            string copy = Path.Combine(target, Path.GetRelativePath(source, file));
            // File.Copy does not create missing folders, so each file's folder is created first;
            // creating one that already exists does nothing.
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }

        // Registered here so Dispose deletes the copy once the test ends.
        folders.Add(target);
        return target;
    }

    // The server exactly as Program builds it, reached by the SDK's client over in-memory streams.
    private static async Task<McpClient> ConnectAsync(params string[] workspaces)
    {
        // One pipe per direction: the client writes into toServer and reads from toClient, so each
        // transport is given the opposite ends of the two pipes.
        var toServer = new Pipe();
        var toClient = new Pipe();
        // Instances follow the order of the folders passed in, which is why the second folder
        // answers as studio-2 below.
        var options = Program.CreateServerOptions(new ExternalAgentMcpRuntime(new StudioGateway(workspaces)));
        var server = ModelContextProtocol.Server.McpServer.Create(
            new StreamServerTransport(toServer.Reader.AsStream(), toClient.Writer.AsStream()), options);
        // The server loop is started without awaiting, so it is already reading when the client
        // sends its initialize request; the returned task is discarded.
        _ = server.RunAsync();
        // CreateAsync completes the handshake, after which ServerInfo and ServerInstructions are
        // filled in.
        return await McpClient.CreateAsync(new StreamClientTransport(toServer.Writer.AsStream(), toClient.Reader.AsStream()));
    }

    private static async Task<JsonElement> CallAsync(McpClient client, string tool, string arguments = "{}")
    {
        // The argument text is parsed into a dictionary, so the default "{}" sends no arguments at
        // all.
        var result = await client.CallToolAsync(tool, JsonSerializer.Deserialize<Dictionary<string, object?>>(arguments));
        // The null-forgiving Value throws if a tool returns no structured content, so every tool
        // must return it.
        var body = result.StructuredContent!.Value;
        // IsError is nullable and only true counts as an error: a failed body must come with
        // IsError true, a successful one with false or null.
        Assert.Equal(result.IsError == true, !body.GetProperty("success").GetBoolean());
        // The single text block must hold exactly the raw JSON of the structured content;
        // Assert.Single also refuses extra blocks.
        Assert.Equal(body.GetRawText(), ((TextContentBlock)Assert.Single(result.Content)).Text);
        return body;
    }

    private static JsonElement Ok(JsonElement body)
    {
        // The raw body is the failure message, so a failing assertion shows the error the server
        // sent back.
        Assert.True(body.GetProperty("success").GetBoolean(), body.GetRawText());
        return body.GetProperty("result");
    }

    /// <summary>
    /// Only the error code is compared, never the message.
    /// </summary>
    private static void Fails(JsonElement body, string code) =>
        Assert.Equal(code, body.GetProperty("error").GetProperty("code").GetString());

    private static string Text(JsonElement element, string name) => element.GetProperty(name).GetString()!;

    [Fact]
    public async Task ClientListsEveryCatalogueToolWithSchemasAnnotationsAndPermission()
    {
        // No workspaces means the server starts with no Studio instances.
        await using var client = await ConnectAsync();
        var tools = await client.ListToolsAsync(cancellationToken: TestContext.Current.CancellationToken);

        Assert.Equal("telsaren-studio-mcp", client.ServerInfo?.Name);
        Assert.Contains("never retry a mutation blindly", client.ServerInstructions!);
        Assert.Equal(17, tools.Count);
        // The listed names must match the catalogue in the same order, not just as a set.
        Assert.Equal(ExternalAgentMcpToolCatalogue.All.Select(definition => definition.Name), tools.Select(tool => tool.Name));
        foreach (var tool in tools.Select(tool => tool.ProtocolTool))
        {
            // Every tool's schema must offer instanceId, whether or not a choice between instances
            // is ever needed.
            Assert.True(tool.InputSchema.GetProperty("properties").TryGetProperty("instanceId", out _));
            Assert.Equal("object", tool.OutputSchema!.Value.GetProperty("type").GetString());
            // For example "... Studio permission: Edit documents." passes; the description must
            // end in letters and spaces followed by one period.
            Assert.Matches(@" Studio permission: [A-Za-z ]+\.$", tool.Description);
            // A read-only tool must not be destructive and a mutating one must be; if both hints
            // are null they also compare equal.
            Assert.Equal(tool.Annotations!.ReadOnlyHint, !tool.Annotations.DestructiveHint);
        }

        var edits = tools.Single(tool => tool.Name == "telsaren_document_apply_edits").ProtocolTool;
        Assert.EndsWith("Studio permission: Edit documents.", edits.Description);
        // One apply_edits call may carry at most 100 edits.
        Assert.Equal(100, edits.InputSchema.GetProperty("properties").GetProperty("edits").GetProperty("maxItems").GetInt32());
    }

    [Fact]
    public async Task InstancesAreTheWorkspacesSetAndOneIsChosenByInstanceId()
    {
        await using (var none = await ConnectAsync())
        {
            // With no instance, even a plain read answers studio_not_running.
            Fails(await CallAsync(none, "telsaren_solution_get"), "studio_not_running");
        }

        string first = Workspace(), second = Workspace();
        await using var client = await ConnectAsync(first, second);
        var instances = Ok(await CallAsync(client, "telsaren_studio_list_instances")).GetProperty("instances");
        Assert.Equal([first, second], instances.EnumerateArray().Select(instance => Text(instance, "workspaceFolder")));
        // With two instances a call naming none is refused, and studio-9 names neither studio-1
        // nor studio-2.
        Fails(await CallAsync(client, "telsaren_studio_get_info"), "instance_required");
        Fails(await CallAsync(client, "telsaren_studio_get_info", """{"instanceId":"studio-9"}"""), "instance_not_found");
        var info = await CallAsync(client, "telsaren_studio_get_info", """{"instanceId":"studio-2"}""");
        Assert.Equal(second, Text(Ok(info), "workspaceFolder"));
        // The instanceId is echoed at the top level of the body, outside result.
        Assert.Equal("studio-2", Text(info, "instanceId"));
    }

    [Fact]
    public async Task ReadingToolsAnswerFromTheWorkspace()
    {
        string folder = Workspace();
        await using var client = await ConnectAsync(folder);

        // With a single instance, instanceId may be left out.
        Assert.Equal("Sample", Text(Ok(await CallAsync(client, "telsaren_studio_get_info")), "solutionName"));
        var documents = Ok(await CallAsync(client, "telsaren_solution_get")).GetProperty("documents");
        Assert.Equal(["App/Greeter.tel", "App/Main.tel", "Shared/Text.tel"], documents.EnumerateArray().Select(document => Text(document, "documentId")));
        Assert.Equal("App", Text(Ok(await CallAsync(client, "telsaren_project_get_active")), "projectId"));
        var whole = Ok(await CallAsync(client, "telsaren_document_get_text", """{"documentId":"App/Greeter.tel"}"""));
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "App", "Greeter.tel")), Text(whole, "text"));
        // Ranges count characters: start 6, length 7 covers "Greeter" in the sample file.
        var range = Ok(await CallAsync(client, "telsaren_document_get_text", """{"documentId":"App/Greeter.tel","range":{"start":6,"length":7}}"""));
        Assert.Equal("Greeter", Text(range, "text"));
        Assert.Equal("App", Text(Ok(await CallAsync(client, "telsaren_editor_get_context")), "activeProjectId"));
        var found = Ok(await CallAsync(client, "telsaren_docs_search", """{"query":"compile project","maxResults":1}"""));
        string section = Text(Assert.Single(found.GetProperty("results").EnumerateArray()), "sectionId");
        Assert.Equal("studio.md#compiling", section);
        // The section is read from its third character, at most nine characters long.
        var read = Ok(await CallAsync(client, "telsaren_docs_read", $$"""{"sectionId":"{{section}}","offset":2,"maxCharacters":9}"""));
        Assert.Equal("Compiling", Text(read, "text"));
        Fails(await CallAsync(client, "telsaren_document_get_text", """{"documentId":"App/Missing.tel"}"""), "resource_not_found");
    }

    [Fact]
    public async Task EditingToolsChangeTheWorkspaceFiles()
    {
        string folder = Workspace();
        string greeter = Path.Combine(folder, "App", "Greeter.tel");
        string original = File.ReadAllText(greeter);
        await using var client = await ConnectAsync(folder);

        // The first edit covers 0..6 and the second starts at 5, so they overlap and the call is
        // refused; an empty edit list is refused too, and neither refusal moves the version off 1.
        Fails(await CallAsync(client, "telsaren_document_apply_edits", """{"documentId":"App/Greeter.tel","expectedDocumentVersion":1,"edits":[{"start":0,"length":6,"newText":"x"},{"start":5,"length":2,"newText":"y"}]}"""), "invalid_arguments");
        Fails(await CallAsync(client, "telsaren_document_apply_edits", """{"documentId":"App/Greeter.tel","expectedDocumentVersion":1,"edits":[]}"""), "invalid_arguments");
        // Both offsets refer to the original text, whatever the list order: 6..13 becomes "Host"
        // and a line is inserted at 0, and the version goes from 1 to 2.
        var edited = Ok(await CallAsync(client, "telsaren_document_apply_edits", """{"documentId":"App/Greeter.tel","expectedDocumentVersion":1,"edits":[{"start":6,"length":7,"newText":"Host"},{"start":0,"length":0,"newText":"// edited\n"}]}"""));
        Assert.Equal(2, edited.GetProperty("version").GetInt64());
        Assert.Equal("// edited\n" + original.Replace("Greeter", "Host"), File.ReadAllText(greeter));
        // The stale version is refused, and the current version is reported so the caller can
        // reread before retrying.
        var stale = await CallAsync(client, "telsaren_document_replace_text", """{"documentId":"App/Greeter.tel","expectedDocumentVersion":1,"text":"class Lost {\n}\n"}""");
        Fails(stale, "version_conflict");
        Assert.Equal(2, stale.GetProperty("result").GetProperty("currentVersion").GetInt64());
        Ok(await CallAsync(client, "telsaren_document_replace_text", """{"documentId":"App/Greeter.tel","expectedDocumentVersion":2,"text":"class Host {\n}\n"}"""));
        Assert.Equal("class Host {\n}\n", File.ReadAllText(greeter));

        // The solution revision counts separately from document versions: create takes it from 1
        // to 2, move to 3 and rename to 4.
        Ok(await CallAsync(client, "telsaren_source_create", """{"container":{"scope":"project","projectId":"App"},"kind":"class","name":"Robot","expectedSolutionRevision":1}"""));
        Assert.StartsWith("class Robot {", File.ReadAllText(Path.Combine(folder, "App", "Robot.tel")));
        // Moving under the module App/Main.tel places the file in the App/Main folder, so its id
        // becomes App/Main/Robot.tel.
        Ok(await CallAsync(client, "telsaren_source_move", """{"documentId":"App/Robot.tel","parentModuleId":"App/Main.tel","expectedSolutionRevision":2}"""));
        Assert.False(File.Exists(Path.Combine(folder, "App", "Robot.tel")));
        // Revision 2 went stale with the move, so the rename must name 3.
        Fails(await CallAsync(client, "telsaren_source_rename", """{"documentId":"App/Main/Robot.tel","newName":"Android","expectedSolutionRevision":2}"""), "version_conflict");
        var renamed = Ok(await CallAsync(client, "telsaren_source_rename", """{"documentId":"App/Main/Robot.tel","newName":"Android","expectedSolutionRevision":3}"""));
        Assert.Equal(4, renamed.GetProperty("solutionRevision").GetInt64());
        Assert.StartsWith("class Android {", File.ReadAllText(Path.Combine(folder, "App", "Main", "Android.tel")));

        Ok(await CallAsync(client, "telsaren_editor_open_document", """{"documentId":"App/Main/Android.tel","revealRange":{"start":0,"length":5}}"""));
        Assert.Equal("App/Main/Android.tel", Text(Ok(await CallAsync(client, "telsaren_editor_get_context")), "activeDocumentId"));
        // Saving writes revision 4 and the open documents into the solution file, with the
        // document just opened first.
        Ok(await CallAsync(client, "telsaren_solution_save"));
        using var saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "Sample.telsaren")));
        Assert.Equal(4, saved.RootElement.GetProperty("revision").GetInt64());
        Assert.Equal("App/Main/Android.tel", saved.RootElement.GetProperty("openDocumentIds")[0].GetString());
    }

    [Fact]
    public async Task DiagnosticsAndCompileReportABrokenSource()
    {
        string folder = Workspace();
        await using var client = await ConnectAsync(folder);
        // The untouched sample compiles cleanly, and with no projectId given the active project is
        // built.
        Assert.True(Ok(await CallAsync(client, "telsaren_project_compile")).GetProperty("succeeded").GetBoolean());

        // The file is changed on disk directly, not through a tool; its braces no longer balance.
        File.WriteAllText(Path.Combine(folder, "App", "Greeter.tel"), "class Greeter {\n  function Greet() {\n}\n");
        var diagnostic = Assert.Single(Ok(await CallAsync(client, "telsaren_diagnostics_list", """{"projectId":"App"}""")).GetProperty("diagnostics").EnumerateArray());
        Assert.Equal("App/Greeter.tel", Text(diagnostic, "documentId"));
        Assert.Equal(1, diagnostic.GetProperty("line").GetInt32());
        var compiled = Ok(await CallAsync(client, "telsaren_project_compile", """{"projectId":"App"}"""));
        Assert.False(compiled.GetProperty("succeeded").GetBoolean());
        Assert.Equal(1, compiled.GetProperty("errorCount").GetInt32());
        // An unknown project is resource_not_found, not an empty list.
        Fails(await CallAsync(client, "telsaren_diagnostics_list", """{"projectId":"Web"}"""), "resource_not_found");
    }

    [Fact]
    public async Task ArgumentErrorsAreRefusedBeforeStudioIsReached()
    {
        // No Studio runs: a call that reached the runtime's instance choice would answer studio_not_running.
        await using var client = await ConnectAsync();
        (string Tool, string Arguments)[] calls =
        [
            ("telsaren_studio_get_info", """{"verbose":true}"""),
            ("telsaren_docs_search", """{"maxResults":2}"""),
            ("telsaren_studio_list_instances", $$"""{"instanceId":"{{new string('x', 101)}}"}"""),
            ("telsaren_docs_search", """{"query":"class","maxResults":11}"""),
            ("telsaren_source_create", """{"container":{"scope":"workspace"},"kind":"class","name":"A","expectedSolutionRevision":1}""")
        ];
        foreach (var (tool, arguments) in calls)
        {
            // Each call carries one fault: an unknown property, a missing query, an instanceId of
            // 101 characters, maxResults of 11, and a workspace container for source_create.
            Fails(await CallAsync(client, tool, arguments), "invalid_arguments");
        }
    }

    [Fact]
    public async Task CallPastTheMaximumDurationIsDeadlineExceeded()
    {
        var info = ExternalAgentMcpToolCatalogue.All.Single(definition => definition.Name == "telsaren_studio_get_info");
        // A copy of the info tool with a maximum duration of zero, so any call runs past its
        // deadline.
        var hurried = new ExternalAgentMcpToolDefinition(info.Name, "Info", "Info.", info.OperationId, info.Permission, TimeSpan.Zero, true, false, info.InputSchema);
        var runtime = new ExternalAgentMcpRuntime(new StudioGateway([Workspace()]));
        // The runtime is called directly, without the MCP layer, and reports the deadline as an
        // exception carrying the error code.
        var failure = await Assert.ThrowsAsync<ExternalAgentMcpException>(
            () => runtime.InvokeAsync(hurried, new Dictionary<string, JsonElement>(), CancellationToken.None));
        Assert.Equal("deadline_exceeded", failure.Code);
    }

    [Fact]
    public void ContractExportListsEveryToolAndErrorCodeAndIsStable()
    {
        string json = ExternalAgentMcpContractBaseline.GenerateJson();
        // Two generations are compared byte for byte, so the export must be deterministic.
        Assert.Equal(Encoding.UTF8.GetBytes(json), Encoding.UTF8.GetBytes(ExternalAgentMcpContractBaseline.GenerateJson()));
        using var contract = JsonDocument.Parse(json);
        Assert.Equal(ExternalAgentMcpToolCatalogue.All.Select(definition => definition.Name),
            contract.RootElement.GetProperty("tools").EnumerateArray().Select(tool => Text(tool, "name")));
        var codes = contract.RootElement.GetProperty("errorCodes").EnumerateArray().Select(code => code.GetString()!).ToList();
        Assert.Equal(17, codes.Count);
        // The error codes must already be in ordinal order.
        Assert.Equal(codes.Order(StringComparer.Ordinal), codes);
        Assert.Contains("instance_required", codes);
    }
}
