/*
 * Defines the contract for a mobile navigation shell. It exposes a root page and a settable
 * callback for navigation requests, presents navigation snapshots, and reports page visibility and
 * geometry.
 */
namespace Telsaren.StdLib.Mobile;

public interface IMobileNavigationChrome : IDisposable {
    Avalonia.Controls.Page Root { get; }
    Func<MobileNavigationKind, int, MobileNavigationRoute, System.Threading.Tasks.Task<bool>>? Request { get; set; }
    void Present(MobileNavigationSnapshot snapshot, Func<Guid, MobileFormContentHost>? form);
    /// <summary>
    /// The default ignores kind, presents synchronously, then reports success with no exception.
    /// Implementations can override it to report completion later.
    /// </summary>
    void Present(
        MobileNavigationSnapshot snapshot,
        MobileNavigationKind kind,
        Func<Guid, MobileFormContentHost>? form,
        Action<bool, Exception?> completed) {
        Present(snapshot, form);
        completed(true, null);
    }
    void SetInteraction(bool enabled);
    bool IsPageVisible(Guid pageId);
    MobileWindowGeometry GeometryForPage(Guid pageId, MobileWindowGeometry window) => window;
    /// <summary>
    /// The default returns false, meaning no message was shown and completed is not invoked.
    /// </summary>
    bool TryShowMessage(string message, Action completed) => false;
    System.Threading.Tasks.Task<IReadOnlyList<MobileImportSource>?> PickImportSourcesAsync(
        MobileImportRequest request,
        System.Threading.CancellationToken token) => null!;
}
