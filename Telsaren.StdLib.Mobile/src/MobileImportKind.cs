/*
 * Lists the import targets: a single file, several files or a folder.
 */
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;

namespace Telsaren.StdLib.Mobile;

public enum MobileImportKind
{
    File,
    Files,
    Folder
}
