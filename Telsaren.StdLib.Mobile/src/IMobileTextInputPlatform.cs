/*
 * Declares the asynchronous platform hooks that give text-input focus to a bound element, or
 * dismiss it, with the current text.
 */
using System.Text.Json;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public interface IMobileTextInputPlatform
{
    Task RequestFocusAsync(MobileBindingToken token, string text, MobileTextInputConfiguration configuration, CancellationToken cancellationToken);

    Task RequestDismissalAsync(MobileBindingToken token, string text, CancellationToken cancellationToken);
}
