namespace Telsaren.Studio.IO;

/// <summary>Writes a file through a temporary file beside it, so readers see the old or the new file, never a part.</summary>
public static class AtomicFile
{
	public static async Task WriteAllTextAsync(string path, string text, CancellationToken cancellationToken = default)
	{
		var full = Path.GetFullPath(path);
		Directory.CreateDirectory(Path.GetDirectoryName(full)!);
		var temporary = full + "." + Guid.NewGuid().ToString("N") + ".tmp";
		await File.WriteAllTextAsync(temporary, text, cancellationToken).ConfigureAwait(false);
		File.Move(temporary, full, overwrite: true);
	}

	public static void WriteAllText(string path, string text) =>
		WriteAllTextAsync(path, text).GetAwaiter().GetResult();
}
