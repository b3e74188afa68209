using System.Collections.Generic;

namespace Telsaren.StdLib.Mobile;

/// <summary>FileSystem request passed to the host importer.</summary>
public sealed record MobileImportRequest(
    MobileImportKind Kind,
    IReadOnlyList<string> Extensions);
