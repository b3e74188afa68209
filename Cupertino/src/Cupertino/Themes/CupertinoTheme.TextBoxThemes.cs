/*
 * Builds control themes for TextBox and MaskedTextBox that add no setters of their own and take
 * all styling from one theme resource looked up by a shared key.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.Primitives;

namespace Cupertino.Themes
{
    public partial class CupertinoTheme : Avalonia.Styling.Styles
    {
        private ControlTheme BuildTextBoxTheme()
        {
            ControlTheme theme = new ControlTheme();
            theme.TargetType = typeof(TextBox);
            theme.BasedOn = FindTextBoxBaseTheme();
            return theme;
        }

        private ControlTheme BuildMaskedTextBoxTheme()
        {
            ControlTheme theme = new ControlTheme();
            theme.TargetType = typeof(MaskedTextBox);
            theme.BasedOn = FindTextBoxBaseTheme();
            return theme;
        }

        private ControlTheme FindTextBoxBaseTheme()
        {
            // The boolean result is ignored, so the cast decides what happens: a resource of
            // another type throws here.
            TryGetResource("CupertinoTextBox", null, out object value);
            return (ControlTheme)value;
        }
    }
}
