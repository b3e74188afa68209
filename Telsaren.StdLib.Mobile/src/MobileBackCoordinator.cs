/*
 * Enumerates the outcomes of a back request and the three phases it can be in: Idle, Provisional
 * and CommitPending.
 */
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;

namespace Telsaren.StdLib.Mobile;

public enum MobileBackOutcome
{
    None,
    Cancelled,
    Vetoed,
    Committed,
    Superseded
}

public enum MobileBackPhase
{
    Idle,
    Provisional,
    CommitPending
}
