/*
 * Declares a private pair of markers, hour and minute, inside the execution session.
 */
namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    private enum Component
    {
        Hour,
        Minute,
    }
}
