/*
 * Wraps the stock Expander as a mobile control adapter. ApplyState pushes in the caption, the
 * enabled and visible flags and, only when a revision is present, the expanded flag through
 * ApplyTaggedExpanded. Every IsExpanded change reaches ExpandedObserved through the
 * PropertyChanged hook, whether it comes from a tagged apply, ToggleNative or Space/Enter, and the
 * revision is attached only while a tagged apply is running. Pointer press, move and release are
 * marked handled on the tunnel route, so pointer input does not toggle the control through the
 * template. Template parts found in OnApplyTemplate drive content hiding and the pressed look, and
 * they stay null until a template is applied.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Object-owned mobile controller for Avalonia Expander. Uses the stock Expander template.
/// </summary>
public sealed class MobileExpanderView : Expander, IMobileControlAdapter
{
    private readonly TextBlock _headerCaption;
    private ToggleButton? _headerToggle;
    private Panel? _contentHost;
    /// <summary>
    /// This is true only while ApplyTaggedExpanded assigns IsExpanded. _echoRevision keeps the last
    /// tagged revision, but it is read only while this flag is set.
    /// </summary>
    private bool _applyingTaggedExpanded;
    private long _echoRevision;

    /// <summary>
    /// Raised when IsExpanded changes.
    /// The bool parameter is the new IsExpanded value; the long? is the echo revision
    /// (non-null when the change was triggered by ApplyTaggedExpanded,
    /// null when the change came from the user).
    /// </summary>
    public event Action<bool, long?>? ExpandedObserved;

    public Guid ControlId { get; }

    public Guid LayoutId { get; }

    public MobileInputSourceKind Source => MobileInputSourceKind.Expander;

    Control IMobileControlAdapter.View => this;

    public bool InteractionAllowed => IsEnabled && IsVisible;

    public MobileExpanderView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        Focusable = true;

        _headerCaption = new TextBlock { Margin = new Thickness(16, 0, 0, 0) };
        Header = _headerCaption;
        // This is set before the PropertyChanged hook is attached, so the initial value is never
        // reported.
        IsExpanded = binding.State.Expanded;
        this.Bind(
            TemplatedControl.BackgroundProperty,
            this.GetResourceObservable("CupertinoCardBrush"),
            Avalonia.Data.BindingPriority.LocalValue);
        CornerRadius = new CornerRadius(10);

        // Any IsExpanded change raises ExpandedObserved synchronously on the thread that set it.
        PropertyChanged += (_, change) =>
        {
            if (change.Property == IsExpandedProperty)
                HandleExpandedChanged();
        };
        // Tunnel handlers mark pointer events handled before they reach the header toggle, so the
        // template's handlers that skip handled events do nothing.
        AddHandler(PointerPressedEvent, SuppressPointer, RoutingStrategies.Tunnel, handledEventsToo: false);
        AddHandler(PointerMovedEvent, SuppressPointer, RoutingStrategies.Tunnel, handledEventsToo: false);
        AddHandler(PointerReleasedEvent, SuppressPointer, RoutingStrategies.Tunnel, handledEventsToo: false);
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Type StyleKeyOverride => typeof(Expander);

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // A part that is missing leaves its field null, and SetPressedVisual and
        // ApplyContentPresence then do nothing.
        _headerToggle = e.NameScope.Find("PART_toggle") as ToggleButton;
        _contentHost = e.NameScope.Find("ContentHost") as Panel;
        if (e.NameScope.Find("Chevron") is Avalonia.Controls.Shapes.Path chevron)
            chevron.Margin = new Thickness(0, 0, 16, 0);
        ApplyContentPresence();
    }

    /// <summary>
    /// This holds Space/Enter while they are down. Add returns false for auto-repeat key-downs, so
    /// one press toggles only once.
    /// </summary>
    private readonly HashSet<Key> _heldKeys = new();
    private bool _contentPresent = true;

    public bool ContentPresent => _contentPresent;

    public void SetContentPresent(bool present)
    {
        // An unchanged value returns early. A value set before the template exists is applied
        // later by OnApplyTemplate.
        if (_contentPresent == present) return;
        _contentPresent = present;
        ApplyContentPresence();
    }

    private void ApplyContentPresence()
    {
        if (_contentHost is null) return;
        // ClearValue drops the local false, so the template and styles decide visibility again
        // instead of it being forced to true.
        if (_contentPresent)
            _contentHost.ClearValue(IsVisibleProperty);
        else
            _contentHost.IsVisible = false;
    }

    public void SetPressedVisual(bool pressed)
    {
        if (_headerToggle is not null)
            ((IPseudoClasses)_headerToggle.Classes).Set(":pressed", pressed);
    }

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        _headerCaption.Text = state.Text;
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        MobileLabelView.ApplyAccessibility(this, state);

        // Without a revision, state.Expanded is ignored, and a plain state push never changes the
        // expanded flag.
        if (state.ExpandedRevision is { } revision)
            ApplyTaggedExpanded(state.Expanded, revision);
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }

    /// <summary>
    /// Applies a tagged expanded value to the Expander.
    /// The revision is captured so ExpandedObserved can report it when the change
    /// comes from the tagged path rather than the user.
    /// </summary>
    public void ApplyTaggedExpanded(bool isExpanded, long revision)
    {
        _applyingTaggedExpanded = true;
        _echoRevision = revision;
        // The finally resets the flag even if an ExpandedObserved subscriber throws. The exception
        // still leaves this method. Assigning the current value raises no change, so nothing is
        // reported.
        try
        {
            IsExpanded = isExpanded;
        }
        finally
        {
            _applyingTaggedExpanded = false;
        }
    }

    public void ToggleNative()
    {
        // On a disabled control this does nothing. An accepted toggle is reported with a null
        // revision.
        if (IsEnabled)
            IsExpanded = !IsExpanded;
    }

    private void HandleExpandedChanged()
    {
        var handler = ExpandedObserved;
        if (handler is null) return;
        var expanded = IsExpanded;
        // For example, ApplyTaggedExpanded(true, 7) on a collapsed view reports (true, 7), and a
        // later Enter press reports (false, null).
        long? echoRev = _applyingTaggedExpanded ? _echoRevision : null;
        handler(expanded, echoRev);
    }

    private static void SuppressPointer(object? sender, RoutedEventArgs e) => e.Handled = true;

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key is Key.Space or Key.Enter)
        {
            // Space and Enter are always consumed, even when the control is disabled, so the base
            // Expander never handles them.
            e.Handled = true;
            if (IsEnabled && _heldKeys.Add(e.Key))
                IsExpanded = !IsExpanded;
        }
        else
            base.OnKeyDown(e);
    }

    protected override void OnLostFocus(FocusChangedEventArgs e)
    {
        // Key-up no longer reaches this control once focus leaves.
        _heldKeys.Clear();
        base.OnLostFocus(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // Removing the key re-arms it, so the next press toggles again.
        if (e.Key is Key.Space or Key.Enter)
            _heldKeys.Remove(e.Key);
        else
            base.OnKeyUp(e);
    }
}
