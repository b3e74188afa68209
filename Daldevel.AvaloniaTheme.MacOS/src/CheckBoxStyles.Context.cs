// The context type and factory the builders of CheckBoxStyles (CheckBoxStyles.ContentPresenter.cs and
// Daldevel.AvaloniaTheme.MacOS.Assets.buildtransient.GeneratedMSBuildEditorConfig.cs) call; they would
// come from the XAML compiler's output, which this project does not hold.
using System;
using Avalonia.Controls;

namespace CompiledAvaloniaXaml
{
    public partial class CheckBoxStyles
    {
        private abstract class XamlIlContext : Daldevel.AvaloniaTheme.MacOS.XamlIlContext
        {
        }

        private static XamlIlContext.Context<ResourceDictionary> CreateContext(IServiceProvider serviceProvider) =>
            new XamlIlContext.Context<ResourceDictionary>(serviceProvider);
    }
}
