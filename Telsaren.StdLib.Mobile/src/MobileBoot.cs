/*
 * Hashes the image with SHA-256 into lowercase hex, deserializes the image, and configures a VM
 * with the app metadata and no command-line arguments. It forwards both output streams to the host
 * with an error flag, runs the program, and maps the interpreter result into a MobileBootResult.
 * Any exception during deserialization or execution is written to the host's error output and
 * returned as a failure with exit code 1.
 */
using System.Security.Cryptography;
using Telsaren.VM;
using Telsaren.VM.Hosting;
using Telsaren.VM.Serialisation;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileBootResult(
    string ImageSha256,
    bool Succeeded,
    int ExitCode,
    string? Error);

/// <summary>
/// Deserializes a compiled program image and runs it under a mobile host, delivering program
/// output through host services.
/// </summary>
public static class MobileBoot
{
    public static MobileBootResult Execute(ReadOnlyMemory<byte> image, IMobileHostServices host)
    {
        ArgumentNullException.ThrowIfNull(host);

        // The hash is computed before the try block, so every result carries the digest.
        byte[] bytes = image.ToArray();
        string sha = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();

        try
        {
            using var stream = new MemoryStream(bytes, false);
            using var reader = new BinaryReader(stream);
            (TelsarenFunction program, string appName, int major, int minor, int patch,
                string bundle, string[] locales) = BytecodeSerializer.Deserialize(reader);

            var vm = new VM.VM
            {
                AppName = appName,
                AppMajorVersion = major,
                AppMinorVersion = minor,
                AppPatchVersion = patch,
                AppBundleIdentifier = bundle,
                AppSupportedLocaleIdentifiers = locales,
                CommandLineArgs = []
            };
            vm.OnOutput += text => host.WriteOutput(text, false);
            vm.OnErrorOutput += text => host.WriteOutput(text, true);

            InterpretResult result = vm.Execute(new TelsarenClosure(program));
            // If the result is Ok with ExitCode 3, Succeeded is false and ExitCode is 3. For any
            // non-Ok result, ExitCode is 1 whatever the VM recorded.
            var booted = result == InterpretResult.Ok;
            return new MobileBootResult(
                sha,
                booted && vm.ExitCode == 0,
                booted ? vm.ExitCode : 1,
                vm.LastError?.DiagnosticMessage);
        }
        catch (Exception ex)
        {
            // The message goes to the host as error text ending in a newline, and is also returned
            // as Error.
            host.WriteOutput(ex.Message + Environment.NewLine, true);
            return new MobileBootResult(sha, false, 1, ex.Message);
        }
    }
}
