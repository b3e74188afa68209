using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Holds the presentation a session shows on and hands it work under a token: work posted under a
/// token that is no longer current (the presentation was detached or replaced) is dropped.
/// </summary>
public sealed class MobilePresentationSession : IDisposable
{
    private readonly object _gate = new();
    private IMobilePresentation? _presentation;
    private long _generation;
    private bool _disposed;

    public MobilePresentationSession(MobileCompilationManifest? construction) => Construction = construction;

    public MobileCompilationManifest? Construction { get; }
    public MobileContinuityRegistry Continuity { get; } = new();
    public Guid Id { get; } = Guid.NewGuid();

    public MobilePresentationToken Token { get { lock (_gate) return new(_generation); } }

    public double LatestDisplayScale
    { get { lock (_gate) return (_presentation as IMobileExecutionPresentation)?.LatestDisplayScale ?? 1d; } }

    public MobilePresentationToken Attach(IMobilePresentation presentation)
    {
        MobilePresentationToken token;
        lock (_gate)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            _presentation = presentation;
            token = new(++_generation);
        }
        presentation.Attach(token, Construction!);
        return token;
    }

    public void Detach()
    {
        lock (_gate) { _presentation = null; _generation++; }
    }

    public bool IsCurrent(MobilePresentationToken? token)
    {
        lock (_gate) return token is { } value && !_disposed && _presentation != null && value.Generation == _generation;
    }

    /// <summary>
    /// Runs the action on the presentation's own thread if the token is still current there;
    /// otherwise rejected runs instead (if given).
    /// </summary>
    public void Post(MobilePresentationToken token, Action<IMobilePresentation> action, Action? rejected = null)
    {
        IMobilePresentation? presentation;
        lock (_gate) presentation = !_disposed && token.Generation == _generation ? _presentation : null;
        if (presentation == null) { rejected?.Invoke(); return; }
        presentation.Post(() =>
        {
            if (IsCurrent(token)) action(presentation);
            else rejected?.Invoke();
        });
    }

    public void Dispose()
    {
        IMobilePresentation? presentation;
        lock (_gate)
        {
            if (_disposed) return;
            _disposed = true;
            presentation = _presentation;
            _presentation = null;
            _generation++;
        }
        presentation?.Dispose();
    }
}
