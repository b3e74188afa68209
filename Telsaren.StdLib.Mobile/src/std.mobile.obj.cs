/*
 * Declares immutable records for a navigation state, a navigation request and a state to rebuild,
 * plus the interface a Mobile presentation surface implements. Callers pass a
 * MobileNavigationSnapshot to Present and learn the outcome through its callback. Other members
 * toggle interaction, show messages and failures, and bind or update control views. Import
 * picking, display scale and clipboard have default bodies, so a surface overrides them only when
 * it supports them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileNavigationSnapshot(
    IReadOnlyList<MobileStackSnapshot> Stacks,
    int SelectedIndex,
    bool HasTabs,
    bool HasNavigation
);

public sealed record MobileNavigationIntent(
    MobilePresentationToken Presentation,
    Guid PageId,
    long Generation,
    MobileNavigationKind Kind,
    int TabIndex,
    MobileNavigationRoute Route
);

public interface IMobileExecutionPresentation : IMobilePresentation, IDisposable
{
    /// <summary>
    /// The outcome arrives through the callback rather than a return value, as a bool plus an
    /// exception that may be null.
    /// </summary>
    void Present(
        MobileNavigationSnapshot snapshot,
        MobileNavigationKind kind,
        Action<bool, Exception?> completed
    );

    void SetInteraction(bool enabled);

    void ShowMessage(string? message, Action completed);

    void CancelInput(MobileInputCancellationReason reason);

    void ShowFailure(string? diagnostic);

    void BindControlViews(
        Guid pageId,
        Telsaren.Mobile.Layout.MobileLayoutRuntimeProjection projection,
        IReadOnlyList<MobileControlViewBinding> bindings
    );

    void ApplyControlState(MobileControlVisualState state);

    void FocusControl(Guid pageId, Guid controlId, bool focus);

    /// <summary>
    /// The default body throws nothing synchronously; it returns an already faulted task, so the
    /// IOException appears only when the caller awaits it.
    /// </summary>
    Task<IReadOnlyList<MobileImportSource>> PickImportSourcesAsync(
        MobileImportRequest request,
        CancellationToken token
    )
        => Task.FromException<IReadOnlyList<MobileImportSource>>(
            new IOException("Document picking is unavailable on this Mobile surface."));

    /// <summary>
    /// Surfaces that do not override this report a scale of 1.
    /// </summary>
    double LatestDisplayScale => 1d;

    /// <summary>The clipboard of the window the presentation shows in; null when it has none.</summary>
    Avalonia.Input.Platform.IClipboard? Clipboard => null;

    void SetPageRefreshing(Guid pageId, MobileBindingToken binding, bool refreshing);

    void OpenMarkdownLink(Guid pageId, Guid controlId, Uri uri);
}

public sealed record MobileRestoredPage(
    Guid SourceId,
    string? Header,
    string? State,
    Telsaren.Mobile.Layout.MobilePageTitleStyle? TitleStyle = null
);

public sealed record MobileRestoredStack(
    Guid StackId,
    IReadOnlyList<MobileRestoredPage> Pages
);

/// <summary>
/// Unlike the snapshot's SelectedIndex, selection here is a Guid rather than a position in Stacks.
/// </summary>
public sealed record MobileReconstruction(
    Guid SelectedTabId,
    IReadOnlyList<MobileRestoredStack> Stacks
);
