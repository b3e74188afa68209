// Stand-in for the Studio's solution reader. It reads the plain text .objosln format of this stand-in (see the
// README), not the real package format, into the command line's solution model, and lists why a solution
// could not be saved without loss.
using Telsaren.Studio.Models;

namespace Telsaren.Studio.Services;

public static class SolutionReader
{
	public static TelsarenSolution Load(string path)
	{
		var compatibility = Assess(path, out var loaded);
		return loaded ?? throw new InvalidDataException(string.Join(Environment.NewLine, compatibility.Reasons));
	}

	public static SolutionCompatibility Assess(string path, out TelsarenSolution? loaded)
	{
		loaded = null;
		var document = Path.GetFileName(path);
		string[] lines;
		try
		{
			lines = File.ReadAllLines(path);
		}
		catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
		{
			return Unreadable(document, ex.Message);
		}

		var entries = lines.Select((text, index) => (Number: index + 1, Fields: Fields(text)))
			.Where(entry => entry.Fields.Length > 0).ToList();
		if (entries.Count == 0 || entries[0].Fields is not ["solution", _])
		{
			return Unreadable(document, "The file does not start with `solution <name>`.");
		}

		var reasons = new List<SolutionCompatibilityReason>();
		void Issue(int line, string feature, string message, SolutionIssueCategory category = SolutionIssueCategory.Structure) =>
			reasons.Add(new(document, category, feature, $"line {line}: {message}"));
		string? active = null, application = null;
		var projects = new List<TelsarenProject>();
		var shared = new List<SolutionSource>();
		TelsarenProject? project = null;
		var skipping = false;
		foreach (var (number, fields) in entries.Skip(1))
		{
			switch (fields)
			{
				case ["active", var name]:
					active = name;
					break;
				case ["application", var id]:
					application = id;
					break;
				case ["project", var id, var typeName, var name]:
					skipping = !Enum.TryParse<ProjectType>(typeName, true, out var type) || !Enum.IsDefined(type);
					project = null;
					if (skipping)
					{
						Issue(number, "project", $"unknown project type `{typeName}`; the project is left out.");
					}
					else if (projects.Any(p => p.Id.Equals(id, StringComparison.OrdinalIgnoreCase) ||
						p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
					{
						skipping = true;
						Issue(number, "project", $"a project with the id `{id}` or name `{name}` is already declared.");
					}
					else
					{
						project = new TelsarenProject { Id = id, Name = name, Type = type };
						projects.Add(project);
					}
					break;
				case ["shared", var id, var file, ..] when fields.Length <= 4:
					AddSource(number, shared, id, "application", file, fields.ElementAtOrDefault(3));
					break;
				case [_, ..] when skipping && fields[0] is "source" or "rid" or "backend" or "version" or "worker":
					break;
				case ["source" or "rid" or "backend" or "version" or "worker", ..] when project is null:
					Issue(number, fields[0], $"`{fields[0]}` outside a project.");
					break;
				case ["source", var scope, var id, var file, ..] when fields.Length <= 5:
					AddSource(number, project!.Sources, id, scope, file, fields.ElementAtOrDefault(4));
					break;
				case ["rid", var rid]:
					project!.BuildSettings.TargetRids.Add(rid);
					break;
				case ["backend", var backend]:
					project!.Metadata.RuntimeBackend = backend;
					break;
				case ["worker", var workerId]:
					project!.BuildSettings.WorkerProjectIds.Add(workerId);
					break;
				case ["version", var version] when Version.TryParse(version, out var parsed) && parsed.Build >= 0:
					(project!.BuildSettings.MajorVersion, project.BuildSettings.MinorVersion, project.BuildSettings.PatchVersion) =
						(parsed.Major, parsed.Minor, parsed.Build);
					break;
				default:
					Issue(number, fields[0], $"`{string.Join(' ', fields)}` is not a valid entry.");
					break;
			}
		}

		var allSources = shared.Concat(projects.SelectMany(p => p.Sources)).ToList();
		foreach (var duplicate in allSources.GroupBy(source => source.Id).Where(group => group.Count() > 1))
		{
			reasons.Add(new(document, SolutionIssueCategory.Structure, "source", $"the source identity {duplicate.Key} is used more than once."));
		}

		if (application is not null && !projects.Any(p => p.Id.Equals(application, StringComparison.OrdinalIgnoreCase)))
		{
			reasons.Add(new(document, SolutionIssueCategory.Structure, "application", $"no project has the id `{application}`."));
		}

		if (active is not null && !projects.Any(p => p.Name.Equals(active, StringComparison.OrdinalIgnoreCase)))
		{
			reasons.Add(new(document, SolutionIssueCategory.Structure, "active", $"no project is named `{active}`."));
		}

		var solution = new TelsarenSolution
		{
			FilePath = Path.GetFullPath(path), ActiveProjectName = active, ApplicationProjectId = application
		};
		solution.Projects.AddRange(projects);
		solution.SharedSources.AddRange(shared);
		foreach (var source in allSources.Where(source => !File.Exists(solution.GetFullPath(source))))
		{
			reasons.Add(new(source.RelativePath, SolutionIssueCategory.Source, "source", "the source file does not exist."));
		}

		var access = SolutionAccess.ReadWrite;
		if (new FileInfo(path).IsReadOnly)
		{
			access = SolutionAccess.ReadOnly;
			reasons.Add(new(document, SolutionIssueCategory.Access, "file", "the solution file is read-only."));
		}

		loaded = solution;
		return new SolutionCompatibility(access, reasons);

		void AddSource(int number, List<SolutionSource> target, string id, string scopeName, string file, string? ns)
		{
			if (!Guid.TryParse(id, out var identity))
			{
				Issue(number, "source", $"`{id}` is not a source identity (a GUID).");
			}
			else if (!Enum.TryParse<SourceScope>(scopeName, true, out var scope) || !Enum.IsDefined(scope))
			{
				Issue(number, "source", $"unknown source scope `{scopeName}`.");
			}
			else
			{
				target.Add(new SolutionSource(identity, scope, file, ns));
			}
		}
	}

	/// <summary>The whitespace-separated fields of a line, without a trailing # comment.</summary>
	internal static string[] Fields(string line)
	{
		var hash = line.IndexOf('#');
		return (hash < 0 ? line : line[..hash]).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
	}

	private static SolutionCompatibility Unreadable(string document, string message) =>
		new(SolutionAccess.Unreadable, [new(document, SolutionIssueCategory.Access, "file", message)]);
}
