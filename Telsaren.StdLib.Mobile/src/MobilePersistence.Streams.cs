using System.Text;
using Telsaren.Compiler;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

using VM = Telsaren.VM.VM;

/// <summary>
/// The helpers the persistence natives name: encodings, cancellation tokens and the stream openers
/// (a stream opens its file in the requested mode, so a missing file or a refused mode fails at the
/// constructor).
/// </summary>
internal static partial class MobilePersistence
{
    /// <summary>An encoding given by name (UTF8, UTF16, ASCII, Latin1, ...) or by code page.</summary>
    private static Encoding ResolveEncoding(Value encoding)
    {
        try
        {
            return encoding.IsString
                ? encoding.AsString.Replace("-", "").ToUpperInvariant() switch
                {
                    "UTF8" => new UTF8Encoding(false),
                    "UTF16" or "UNICODE" or "UTF16LE" => Encoding.Unicode,
                    "UTF16BE" => Encoding.BigEndianUnicode,
                    "UTF32" => Encoding.UTF32,
                    "ASCII" => Encoding.ASCII,
                    "LATIN1" or "ISO88591" => Encoding.Latin1,
                    _ => Encoding.GetEncoding(encoding.AsString)
                }
                : Encoding.GetEncoding((int)encoding.AsInt);
        }
        catch (ArgumentException)
        {
            throw new RuntimeError($"Unknown text encoding {encoding}.", SourceLocation.None, ErrorCategory.TypeMismatch);
        }
    }

    /// <summary>Nothing means no cancellation; the mobile runtime has no other token values.</summary>
    private static CancellationToken GetCancellationToken(Value token) => token.IsNothing
        ? CancellationToken.None
        : throw new RuntimeError("Expected a CancellationToken or Nothing.", SourceLocation.None, ErrorCategory.TypeMismatch);

    private static Value OpenTextStream(VM vm, Value[] args, long appendPosition) =>
        OpenStream(args[0], (args.Length > 1 ? args[1].AsString : "read") switch { "create" => FileMode.Create, "append" => FileMode.Append, _ => FileMode.Open });

    private static Value OpenBinaryStream(VM vm, Value[] args, FileMode fileMode, bool allowCreate = false) =>
        OpenStream(args[0], allowCreate && args.Length > 1 && args[1].AsString == "create" ? FileMode.Create : fileMode);

    private static Value OpenStream(Value instance, FileMode fileMode)
    {
        try
        {
            using var stream = new FileStream(InstancePath(instance), fileMode, fileMode == FileMode.Open ? FileAccess.Read : FileAccess.Write, FileShare.ReadWrite);
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            throw Wrap(error);
        }
        return instance;
    }
}
