/*
 * Declares a disposable presentation contract: posting actions, attaching with a token and
 * compilation manifest, and cancelling contacts and composition.
 */
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;
using System;

namespace Telsaren.StdLib.Mobile;

public interface IMobilePresentation : IDisposable
{
    void Post(Action action);

    void Attach(MobilePresentationToken token, MobileCompilationManifest construction);

    void CancelContactsAndComposition();
}
