// Example of the Studio's side of a mobile debug session, as a program (stand-in for the Studio's
// debugger host). "pipe <name>" waits for the Mobile Preview started with --debug-pipe <name>;
// "native <data-container>" writes the launch secret into the container, prints the native app's
// --telsaren-debug-* arguments and waits for it on a loopback port (an app whose hello does not prove
// the launch secret is refused with STUDIO-DEBUG-REFUSED and exit code 1). Either way it sends the initial
// configuration, prints the app's output and its termination, and sends stop when a line is read on
// standard input or after --stop-after <seconds>.
using Telsaren.Studio.DebugHost;

internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        if (args.Length is not (2 or 4) || args[0] is not ("pipe" or "native") || (args.Length == 4 && args[2] != "--stop-after"))
        {
            Console.Error.WriteLine("usage: Telsaren.Studio.DebugHost pipe <name> | native <data-container> [--stop-after <seconds>]");
            return 2;
        }
        using var listener = args[0] == "pipe" ? StudioDebugListener.ListenOnPipe(args[1]) : StudioDebugListener.ListenForNativeApp(args[1]);
        if (args[0] == "native") Console.WriteLine("STUDIO-DEBUG-LAUNCH " + string.Join(' ', listener.NativeLaunchArguments));
        else Console.WriteLine("STUDIO-DEBUG-LISTENING " + args[1]);
        StudioDebugSession session;
        try { session = await listener.AcceptAsync(CancellationToken.None); }
        catch (InvalidDataException refused)
        {
            Console.WriteLine("STUDIO-DEBUG-REFUSED " + refused.Message);
            return 1;
        }
        using var connection = session;
        Console.WriteLine("STUDIO-DEBUG-CONNECTED" + (session.Hello is { } hello ? $" {hello.BundleIdentifier} {hello.BytecodeSha256}" : ""));
        session.SendConfigurationDone();
        _ = Task.Run(async () =>
        {
            if (args.Length == 4) await Task.Delay(TimeSpan.FromSeconds(double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture)));
            else if (Console.ReadLine() is null) return;
            try { session.SendStop(); Console.WriteLine("STUDIO-DEBUG-STOP sent"); }
            catch (Exception error) when (error is IOException or ObjectDisposedException) { }
        });
        var terminated = session.ReadUntilTerminated(output => Console.WriteLine($"STUDIO-DEBUG-OUTPUT {(output.IsError ? "stderr" : "stdout")} {output.Text.TrimEnd()}"));
        Console.WriteLine(terminated is null ? "STUDIO-DEBUG-LOST" : $"STUDIO-DEBUG-TERMINATED exit={terminated.ExitCode} error={terminated.Error}");
        return terminated is null ? 1 : 0;
    }
}
