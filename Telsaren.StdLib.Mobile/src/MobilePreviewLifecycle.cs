namespace Telsaren.StdLib.Mobile;

/// <summary>
/// The Mobile Preview's lifecycle: the window's own visibility, unless a simulation (chosen from the
/// Lifecycle Simulation menu) overrides it. Every change of the effective visibility is handed on.
/// </summary>
public sealed class MobilePreviewLifecycle(Action<MobileVisibility> observe)
{
    public enum Simulation { FollowWindow, Background, Inactive }

    private MobileVisibility _window = new(true, true);
    private MobileVisibility? _effective;

    public Simulation Current { get; private set; } = Simulation.FollowWindow;

    public void ObserveWindow(MobileVisibility visibility)
    {
        visibility.Validate();
        _window = visibility;
        Deliver();
    }

    public void SetSimulation(Simulation simulation)
    {
        Current = simulation;
        Deliver();
    }

    private void Deliver()
    {
        var effective = Current switch
        {
            Simulation.Background => new MobileVisibility(false, false),
            Simulation.Inactive => new MobileVisibility(_window.Visible, false),
            _ => _window
        };
        if (_effective == effective) return;
        _effective = effective;
        observe(effective);
    }
}
