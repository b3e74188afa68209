internal static partial class TelsarenCli
{
	/// <summary>
	/// Returns the exit code that RunAsync produces for the given arguments.
	/// </summary>
	public static Task<int> Main(string[] args) => RunAsync(args);
}
