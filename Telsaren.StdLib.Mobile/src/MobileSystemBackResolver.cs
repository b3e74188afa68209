/*
 * Chooses the system back action: pop the selected stack if it holds more than one page, otherwise
 * return to a valid initial tab, otherwise hand back to the system.
 */
namespace Telsaren.StdLib.Mobile;

public static class MobileSystemBackResolver
{
    public static MobileSystemBackAction Resolve(MobileNavigationSnapshot snapshot, int initialTabIndex)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        if (snapshot.Stacks[snapshot.SelectedIndex].Pages.Count > 1)
            return MobileSystemBackAction.PopSelectedStack;
        // An out-of-range initialTabIndex, such as -1, skips the tab switch.
        if (snapshot.HasTabs && snapshot.SelectedIndex != initialTabIndex
                             && initialTabIndex >= 0 && initialTabIndex < snapshot.Stacks.Count)
            return MobileSystemBackAction.SelectInitialTab;
        return MobileSystemBackAction.RelinquishToSystem;
    }
}
