/*
 * Implements the source-add command: it validates the options, adds one file through
 * SolutionPackageSources.Add and prints the receipt that call returns. The receipt is printed as
 * JSON with --json or as text otherwise. Every option error throws CliUsageException before Add is
 * called.
 */
using Telsaren.Studio.Models;
using Telsaren.Studio.Services;

internal static partial class TelsarenCli
{
	/// <summary>
	/// Copies one authored source file into the package, shared or into a project, and reports the receipt that
	/// source-undo takes back.
	/// </summary>
	private static int RunSourceAdd(string[] args)
	{
		// With no arguments, or with a help flag first, the command prints help instead of
		// running.
		if (args.Length == 0 || IsHelp(args[0]))
		{
			return PrintSourceAddHelp();
		}

		var parsed = ParsedArgs.Parse(args);
		parsed.EnsureOnly(["file", "project", "scope", "namespace"], ["shared", "json"]);
		var solutionPath = parsed.RequireSingleOperand("source-add requires one .objosln package path.");
		var file = parsed.Get("file") ?? throw new CliUsageException("source-add requires --file <path>.");
		// This check is true when both or neither are given, so --shared with --project, or
		// neither of them, is rejected.
		if (parsed.HasFlag("shared") == parsed.Has("project"))
		{
			throw new CliUsageException("Pass exactly one of --shared or --project <name>.");
		}

		// The scope is matched ignoring case and defaults to application when omitted.
		var scope = parsed.Get("scope")?.ToLowerInvariant() switch
		{
			null or "application" => SourceScope.Application,
			"test" => SourceScope.Test,
			_ => throw new CliUsageException("--scope must be application or test.")
		};
		// Test scope is allowed only for a project source.
		if (parsed.HasFlag("shared") && scope != SourceScope.Application)
		{
			throw new CliUsageException("Shared sources use application scope.");
		}

		var receipt = SolutionPackageSources.Add(solutionPath, file, parsed.Get("project"), scope, parsed.Get("namespace"));
		if (parsed.HasFlag("json"))
		{
			WriteJson(new
			{
				success = true,
				receipt = receipt.ReceiptId,
				sourceId = receipt.SourceId,
				kind = receipt.Kind,
				name = receipt.Name,
				project = receipt.Project,
				shared = receipt.Project is null,
				scope = receipt.Scope.ToString().ToLowerInvariant(),
				@namespace = receipt.Namespace,
				path = receipt.RelativePath
			});
		}
		else
		{
			// A null project means the source went to the shared sources.
			Output.WriteLine($"Added {receipt.Kind} {receipt.Name} to {receipt.Project ?? "the shared sources"} " +
				$"({receipt.Scope.ToString().ToLowerInvariant()} scope) as {receipt.RelativePath}.");
			Output.WriteLine($"Source identity: {receipt.SourceId}");
			Output.WriteLine($"Receipt: {receipt.ReceiptId} ({receipt.ReceiptPath})");
		}

		return 0;
	}
}
