// Stand-in for the Studio's package source editor: it adds a source file to a package in the stand-in .objosln
// format and undoes such an update from its receipt. Receipts live in .telsaren/source-updates/<receipt>/ beside
// the solution (receipt.txt, and package.objosln: the solution file as it was before the update); undone updates
// are moved to .telsaren/source-backups/<receipt>/.
using System.Security.Cryptography;
using Telsaren.Compiler;
using Telsaren.Studio.IO;
using Telsaren.Studio.Models;

namespace Telsaren.Studio.Services;

public sealed record SourceAddReceipt(Guid ReceiptId, Guid SourceId, string Kind, string Name, string? Project,
	SourceScope Scope, string? Namespace, string RelativePath, string ReceiptPath);

public static class SolutionPackageSources
{
	private static readonly string[] ProjectEntries = ["source", "rid", "backend", "version", "worker"];

	/// <summary>Copies one Class, Module, Interface or Enum into the package (shared when no project is named).</summary>
	public static SourceAddReceipt Add(string solutionPath, string sourceFile, string? projectName, SourceScope scope, string? ns)
	{
		var compatibility = SolutionReader.Assess(solutionPath, out var solution);
		if (solution is null || !compatibility.CanWrite)
		{
			throw new InvalidOperationException("The package cannot be updated safely:" + Environment.NewLine +
				string.Join(Environment.NewLine, compatibility.Reasons));
		}

		var project = projectName is null ? null : solution.Projects.FirstOrDefault(p =>
			p.Name.Equals(projectName, StringComparison.OrdinalIgnoreCase) || p.Id.Equals(projectName, StringComparison.OrdinalIgnoreCase))
			?? throw new InvalidOperationException($"Project `{projectName}` was not found.");
		var text = File.ReadAllText(sourceFile);
		var errors = new List<CompilationError>();
		var declaration = TelsarenSource.Parse(sourceFile, text, errors)
			?? throw new InvalidOperationException($"{Path.GetFileName(sourceFile)}: {errors[0].Message}");
		if (declaration.Kind is not ("Class" or "Module" or "Interface" or "Enum"))
		{
			throw new InvalidOperationException(
				$"`{declaration.Name}` is a {declaration.Kind}: designer-backed sources are added in Studio.");
		}

		var folder = Path.GetDirectoryName(solution.FilePath)!;
		var relative = $"{project?.Name ?? "Shared"}/{Path.GetFileName(sourceFile)}";
		var destination = Path.Combine(folder, relative);
		if (File.Exists(destination))
		{
			throw new InvalidOperationException($"`{relative}` already exists in the package.");
		}

		var receiptId = Guid.NewGuid();
		var sourceId = Guid.NewGuid();
		var receiptFolder = Directory.CreateDirectory(Path.Combine(folder, ".telsaren", "source-updates", receiptId.ToString())).FullName;
		var receiptPath = Path.Combine(receiptFolder, "receipt.txt");
		File.Copy(solution.FilePath, Path.Combine(receiptFolder, "package.objosln"));
		var receipt = $"receipt {receiptId}\nadded {sourceId} {relative} {Hash(File.ReadAllBytes(sourceFile))}\n";
		AtomicFile.WriteAllText(receiptPath, receipt + "state started\n");

		Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
		File.Copy(sourceFile, destination);
		var lines = File.ReadAllLines(solution.FilePath).ToList();
		var suffix = ns is null ? "" : " " + ns;
		if (project is null)
		{
			lines.Add($"shared {sourceId} {relative}{suffix}");
		}
		else
		{
			var at = lines.FindIndex(line => SolutionReader.Fields(line) is ["project", var id, ..] && id == project.Id);
			for (var next = at + 1; next < lines.Count; next++)
			{
				var fields = SolutionReader.Fields(lines[next]);
				if (fields.Length > 0 && !ProjectEntries.Contains(fields[0]))
				{
					break;
				}

				if (fields.Length > 0)
				{
					at = next;
				}
			}

			lines.Insert(at + 1, $"  source {scope.ToString().ToLowerInvariant()} {sourceId} {relative}{suffix}");
		}

		AtomicFile.WriteAllText(solution.FilePath, string.Join('\n', lines) + "\n");
		AtomicFile.WriteAllText(receiptPath, receipt + "state completed\n");
		return new SourceAddReceipt(receiptId, sourceId, declaration.Kind, declaration.Name, project?.Name, scope, ns, relative, receiptPath);
	}

	/// <summary>
	/// Undoes the identified update, or without one the interrupted update; returns the folder its files went to.
	/// </summary>
	public static string Undo(string solutionPath, Guid? receiptId)
	{
		var folder = Path.GetDirectoryName(Path.GetFullPath(solutionPath))!;
		var updates = Path.Combine(folder, ".telsaren", "source-updates");
		string receiptFolder;
		if (receiptId is { } id)
		{
			receiptFolder = Path.Combine(updates, id.ToString());
			if (!Directory.Exists(receiptFolder))
			{
				throw new InvalidOperationException($"No source update receipt {id} was found in this package.");
			}
		}
		else
		{
			receiptFolder = (Directory.Exists(updates) ? Directory.GetDirectories(updates) : [])
				.Where(candidate => File.ReadAllLines(Path.Combine(candidate, "receipt.txt")).Contains("state started"))
				.OrderByDescending(Directory.GetLastWriteTimeUtc).FirstOrDefault()
				?? throw new InvalidOperationException(
					"There is no interrupted source update to undo; pass --receipt <id> to undo a completed one.");
		}

		var added = File.ReadAllLines(Path.Combine(receiptFolder, "receipt.txt")).Select(SolutionReader.Fields)
			.Where(fields => fields is ["added", _, _, _]).ToList();
		foreach (var fields in added)
		{
			var file = Path.Combine(folder, fields[2]);
			if (File.Exists(file) && Hash(File.ReadAllBytes(file)) != fields[3])
			{
				throw new InvalidOperationException($"`{fields[2]}` was edited after the update, so it is protected; nothing was undone.");
			}
		}

		var backupRoot = Path.Combine(folder, ".telsaren", "source-backups", Path.GetFileName(receiptFolder));
		Directory.CreateDirectory(Path.GetDirectoryName(backupRoot)!);
		Directory.Move(receiptFolder, backupRoot);
		var lines = File.ReadAllLines(solutionPath).ToList();
		foreach (var fields in added)
		{
			var file = Path.Combine(folder, fields[2]);
			if (File.Exists(file))
			{
				var backup = Path.Combine(backupRoot, "files", fields[2]);
				Directory.CreateDirectory(Path.GetDirectoryName(backup)!);
				File.Move(file, backup);
			}

			lines.RemoveAll(line => SolutionReader.Fields(line) is ["source" or "shared", ..] entry && entry.Contains(fields[1]));
		}

		AtomicFile.WriteAllText(solutionPath, string.Join('\n', lines) + "\n");
		return backupRoot;
	}

	private static string Hash(byte[] content) => Convert.ToHexString(SHA256.HashData(content));
}
