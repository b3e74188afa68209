// The context factory and dynamic setter the builders of MacOsTheme call; they would come from the XAML
// compiler's output, which this project does not hold.
using System;
using Avalonia.Data;
using Avalonia.Media;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme
    {
        private static XamlIlContext.Context<MacOsTheme> CreateContext(IServiceProvider serviceProvider) =>
            new XamlIlContext.Context<MacOsTheme>(serviceProvider);

        /// <summary>Sets a brush's Color from a looked-up value: a Color, a binding, or what the property takes.</summary>
        private static void SetBrushColor(SolidColorBrush brush, object value)
        {
            if (value is Color color)
                brush.Color = color;
            else if (value is BindingBase binding)
                brush.Bind(SolidColorBrush.ColorProperty, binding);
            else
                brush.SetValue(SolidColorBrush.ColorProperty, value);
        }
    }
}
