// Stand-in for the documentation bundled with Telsaren Studio: the Markdown files in the workspace's docs
// folder, one section per heading, searched by counting the query's words.
using System.Text.RegularExpressions;

namespace Telsaren.Studio.McpServer.Gateway;

internal sealed partial class StudioInstance
{
    private List<(string Id, string Title, string Text)> Sections()
    {
        var sections = new List<(string Id, string Title, string Text)>();
        string docs = Path.Combine(Folder, "docs");
        if (!Directory.Exists(docs))
        {
            return sections;
        }

        foreach (string file in Directory.EnumerateFiles(docs, "*.md", SearchOption.AllDirectories).Order(StringComparer.Ordinal))
        {
            string page = Path.GetRelativePath(docs, file).Replace('\\', '/');
            // Each heading starts a section; its ID is the page and the heading's lower-case words.
            foreach (string part in Regex.Split(File.ReadAllText(file).Replace("\r\n", "\n"), @"(?m)^(?=#)"))
            {
                string title = part.Split('\n')[0].TrimStart('#').Trim();
                string slug = Regex.Replace(title.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
                if (part.Trim().Length > 0)
                {
                    sections.Add((page + "#" + slug, title, part.Trim()));
                }
            }
        }

        return sections;
    }

    private object SearchDocs(string query, int maxResults)
    {
        string[] words = query.ToLowerInvariant().Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        var results = Sections()
            .Select(section => (section, score: words.Sum(word => Regex.Matches(section.Text.ToLowerInvariant(), Regex.Escape(word)).Count)))
            .Where(found => found.score > 0)
            .OrderByDescending(found => found.score).ThenBy(found => found.section.Id, StringComparer.Ordinal)
            .Take(maxResults)
            .Select(found => new
            {
                sectionId = found.section.Id,
                title = found.section.Title,
                snippet = found.section.Text.Length > 200 ? found.section.Text[..200] : found.section.Text
            });
        return new { query, results };
    }

    private object ReadSection(string sectionId, int offset, int maxCharacters)
    {
        var (id, title, text) = Sections().FirstOrDefault(section => section.Id == sectionId);
        if (id is null)
        {
            throw NotFound($"No documentation section '{sectionId}'.");
        }

        int start = Math.Min(offset, text.Length);
        string part = text.Substring(start, Math.Min(maxCharacters, text.Length - start));
        int end = start + part.Length;
        return new { sectionId, title, offset = start, totalCharacters = text.Length, text = part, nextOffset = end < text.Length ? end : (int?)null };
    }
}
