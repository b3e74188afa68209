using Telsaren.Mobile.Layout;
using Telsaren.Mobile.Auditions;
using Telsaren.Mobile.Composition;
using Telsaren.Mobile.Diagnostics;
using Telsaren.Mobile.Observation;
using Telsaren.Mobile.Runtime;
using Telsaren.Mobile.VmWork;
using Telsaren.Mobile;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// File is the first member, so it is the default import kind.
/// </summary>
public enum MobileImportKind
{
    File,
    Files,
    Folder
}
