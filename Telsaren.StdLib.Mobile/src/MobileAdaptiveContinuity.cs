/*
 * Keeps per-page layout continuity. Each instance holds a page's layout projection, its last
 * arrangement result, and the continuity state (focus, editing token, scroll) that is fed into the
 * next layout plan. Evaluate runs plan and then arrange, drops calls carrying a stale native
 * generation, and raises CoordinateSpaceChanged when the environment, arrangement or rows differ
 * from the previous result. Rebind and Reset advance the generation, so callers still holding the
 * old value get null. A registry maps page instance ids to one continuity object each and resets
 * it on release.
 */
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileAdaptiveContinuity {
    private long _revision;
    private MobileLayoutRuntimeProjection _projection;
    private MobileLayoutEnvironment? _environment;
    /// <summary>
    /// Starts at 1. Rebind and Reset increment it, and Evaluate accepts only the current value.
    /// </summary>
    private long _nativeGeneration = 1;
    /// <summary>
    /// Incremented on each recorded scroll or focus change and on Rebind or Reset; Evaluate never
    /// touches it.
    /// </summary>
    private long _observationRevision;

    public MobileAdaptiveContinuity(MobileLayoutRuntimeProjection projection) {
        _projection = projection;
        // A random per-instance key, stamped into the initial and reset state and passed to every
        // plan.
        PresentationKey = Guid.NewGuid().ToString("N");
        State = MobileLayoutContinuityState.Empty with { PresentationKey = PresentationKey };
    }
    public string PresentationKey { get; }
    public long NativeGeneration => _nativeGeneration;
    public long ObservationRevision => _observationRevision;
    public MobileLayoutContinuityState State { get; private set; }
    public MobileArrangementResult? LastResult { get; private set; }
    public MobileLayoutFormatException? LastFailure { get; private set; }
    public event Action? CoordinateSpaceChanged;

    public void UpdateProjection(MobileLayoutRuntimeProjection projection) {
        // Only the same page's projection may replace the current one; a different PageId throws.
        if (projection.PageId != _projection.PageId)
            throw new ArgumentException("A page presentation cannot adopt another page's layout.", nameof(projection));
        _projection = projection;
    }

    public MobileArrangementResult? Evaluate(
        long nativeGeneration,
        MobileLayoutEnvironment environment,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        Func<MobileArrangementWidthPlan, IReadOnlyDictionary<Guid, MobileControlHeight>> measure,
        MobileLayoutRect? focusWithinRow = null,
        bool revealFocus = true) {
        // A generation from before the last Rebind or Reset is stale, so this returns null without
        // consuming a revision.
        if (nativeGeneration != _nativeGeneration) return null;
        // The revision increments before planning, so failed attempts still use a number: if
        // revision 3 fails, the next success gets 4.
        var revision = ++_revision;
        MobileArrangementWidthPlan plan;
        MobileArrangementResult result;
        try {
            plan = MobileArrangementLayout.Plan(
                _projection, environment, revision, intrinsic, State, PresentationKey);
            result = MobileArrangementLayout.Arrange(
                plan, _projection.Spacing, revision, measure(plan), focusWithinRow, revealFocus);
        } catch (MobileLayoutFormatException failure) {
            LastFailure = failure;
            return LastResult;
        }
        LastFailure = null;
        // The first success always counts as moved because _environment is null. After that, any
        // coordinate, arrangement or row difference counts, and SameRows treats a missing previous
        // list as different.
        var moved = _environment == null ||
            !SameCoordinates(_environment, environment) ||
            LastResult?.Arrangement != result.Arrangement ||
            !SameRows(LastResult?.Rows, result.Rows);
        // State and LastResult are committed before the event fires, so handlers see the new
        // arrangement.
        _environment = environment;
        State = result.Next;
        LastResult = result;
        if (moved) CoordinateSpaceChanged?.Invoke();
        return result;
    }

    /// <summary>
    /// Compares only the environment fields listed here; keyboard rectangles and system exclusions
    /// are compared element by element, in order.
    /// </summary>
    internal static bool SameCoordinates(MobileLayoutEnvironment left, MobileLayoutEnvironment right) =>
        left.Viewport == right.Viewport &&
        left.SafeInsets == right.SafeInsets &&
        left.Direction == right.Direction &&
        left.DisplayScale == right.DisplayScale &&
        left.TextScaleToken == right.TextScaleToken &&
        left.Interaction == right.Interaction &&
        left.Keyboard.Classification == right.Keyboard.Classification &&
        left.Keyboard.Rectangles.SequenceEqual(right.Keyboard.Rectangles) &&
        left.SystemExclusions.SequenceEqual(right.SystemExclusions);

    public void ObserveScroll(MobileLayoutGroupSlot group, double offset) {
        var result = LastResult;
        // A scroll before any successful evaluation is ignored and does not bump the observation
        // revision.
        if (result == null) return;
        State = MobileArrangementLayout.ObserveScroll(result, group, offset);
        _observationRevision++;
    }

    public void ObserveFocus(Guid? controlId, string? editingToken) {
        // Repeating the same focus and token does nothing, so the observation revision moves only
        // on real changes.
        if (State.FocusedControlId == controlId && State.TextEditingToken == editingToken) return;
        State = State with {
            FocusedControlId = controlId,
            TextEditingToken = controlId is null ? null : editingToken
        };
        _observationRevision++;
    }

    public void Depart() => ObserveFocus(null, null);

    /// <summary>
    /// Keeps layout state but drops the editing token, invalidates the old generation and raises
    /// the event. It returns the new generation for later Evaluate calls.
    /// </summary>
    public long Rebind() {
        _nativeGeneration++;
        _observationRevision++;
        State = State with { TextEditingToken = null };
        CoordinateSpaceChanged?.Invoke();
        return _nativeGeneration;
    }

    /// <summary>
    /// Unlike Rebind, this discards state, results and environment, so the next successful
    /// evaluation counts as moved.
    /// </summary>
    public void Reset() {
        _nativeGeneration++;
        _observationRevision++;
        State = MobileLayoutContinuityState.Empty with { PresentationKey = PresentationKey };
        LastResult = null;
        LastFailure = null;
        _environment = null;
        CoordinateSpaceChanged?.Invoke();
    }

    private static bool SameRows(IReadOnlyList<MobileMeasuredRow>? left, IReadOnlyList<MobileMeasuredRow> right) =>
        left != null && left.SequenceEqual(right);
}

public sealed class MobileContinuityRegistry {
    private readonly Dictionary<Guid, MobileAdaptiveContinuity> _pages = new();

    /// <summary>
    /// Creates a continuity on the first request. Later requests for the same id swap its
    /// projection, which throws if the projection belongs to another page.
    /// </summary>
    public MobileAdaptiveContinuity ForPage(Guid instanceId, MobileLayoutRuntimeProjection projection) {
        if (!_pages.TryGetValue(instanceId, out var owner))
            _pages.Add(instanceId, owner = new MobileAdaptiveContinuity(projection));
        else owner.UpdateProjection(projection);
        return owner;
    }

    public bool TryGet(Guid instanceId, out MobileAdaptiveContinuity? owner) =>
        _pages.TryGetValue(instanceId, out owner);

    public void Release(Guid instanceId) {
        // Reset advances the generation, so anyone still holding the released object gets null
        // from Evaluate with their old generation.
        if (_pages.Remove(instanceId, out var owner)) owner.Reset();
    }

    public void Clear() {
        // Keys are copied first because Release removes entries during the loop.
        foreach (var pageId in _pages.Keys.ToArray()) Release(pageId);
    }
}
