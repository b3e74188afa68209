/*
 * Tracks whether the app is visible and interactive, and turns each reported change into ordered
 * lifecycle event names once Start has run exactly once.
 */
namespace Telsaren.StdLib.Mobile;

public readonly record struct MobileVisibility(bool Visible, bool Interactive)
{
    /// <summary>
    /// Interactive requires Visible; the only rejected combination is interactive but hidden.
    /// </summary>
    public void Validate()
    {
        if (Interactive && !Visible) throw new ArgumentException("An interactive presentation must be visible.");
    }
}

public sealed class MobileLifecycle
{
    public MobileVisibility State { get; private set; }
    public IReadOnlyList<string> Start(MobileVisibility initial)
    {
        initial.Validate();
        if (_started) throw new InvalidOperationException("Application startup already completed.");
        _started = true;
        State = initial;
        return initial.Interactive ? ["Activated"] : [];
    }
    public IReadOnlyList<string> Observe(MobileVisibility next)
    {
        next.Validate();
        if (!_started) throw new InvalidOperationException("Initial navigation must precede lifecycle delivery.");
        var previous = State;
        State = next;
        List<string> events = new(2);
        // Losses are reported before gains, so going from visible and interactive to hidden yields
        // Deactivated then Backgrounded.
        if (previous.Interactive && !next.Interactive) events.Add("Deactivated");
        if (previous.Visible && !next.Visible) events.Add("Backgrounded");
        if (!previous.Visible && next.Visible) events.Add("Foregrounded");
        if (!previous.Interactive && next.Interactive) events.Add("Activated");
        return events;
    }
    private bool _started;
}
