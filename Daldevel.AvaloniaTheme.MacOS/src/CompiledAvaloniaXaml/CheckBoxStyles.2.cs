/*
 * Fills Avalonia resource dictionaries with the NavigationPage and NumericUpDown resources named
 * by two avares URIs. Each Populate method wraps the given service provider in a context rooted at
 * the target dictionary, registers deferred entries whose values come from closure Build methods
 * only when a key is first looked up, then unwinds the context. Each Create method allocates an
 * empty dictionary and passes it to the matching Populate method.
 */
namespace CompiledAvaloniaXaml
{
  public partial class CheckBoxStyles
  {
    public static unsafe void PopulateNavigationPageResources(global::System.IServiceProvider b, global::Avalonia.Controls.ResourceDictionary c)
    {
      // The context carries the caller's services, the page's singleton context object and the
      // resource URI; every deferred factory below receives it, so later builds resolve against
      // this same root.
      XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(b, new object[1]
      {
        (object) CheckBoxStyles.NavigationPageContext.Singleton
      }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/NavigationPage.axaml");
      // Both roots point at the dictionary being filled, making it the top-level object for
      // anything built through this context.
      context.RootObject = c;
      context.IntermediateRoot = c;
      global::Avalonia.Controls.ResourceDictionary resourceDictionary = c;
      context.PushParent(resourceDictionary);
      // Reserves room for the five entries added next; an empty dictionary gets capacity of at
      // least 5 before the adds.
      resourceDictionary.EnsureCapacity(resourceDictionary.Count + 5);
      resourceDictionary.AddDeferred((object) "NavigationPageMenuIcon", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint) (delegate*<global::System.IServiceProvider, object>) &CheckBoxStyles.NavigationPageClosure.Build_1, (global::System.IServiceProvider) context));
      resourceDictionary.AddDeferred((object) "NavigationPageBackIcon", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint) (delegate*<global::System.IServiceProvider, object>) &CheckBoxStyles.NavigationPageClosure.Build_2, (global::System.IServiceProvider) context));
      resourceDictionary.AddDeferred((object) "NavigationBarBackground", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint) (delegate*<global::System.IServiceProvider, object>) &CheckBoxStyles.NavigationPageClosure.Build_3, (global::System.IServiceProvider) context));
      resourceDictionary.AddDeferred((object) "NavigationBarForeground", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint) (delegate*<global::System.IServiceProvider, object>) &CheckBoxStyles.NavigationPageClosure.Build_4, (global::System.IServiceProvider) context));
      // Unlike the four string keys above, this entry is keyed by the control type itself.
      resourceDictionary.AddDeferred((object) typeof (global::Avalonia.Controls.NavigationPage), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint) (delegate*<global::System.IServiceProvider, object>) &CheckBoxStyles.NavigationPageClosure.Build_5, (global::System.IServiceProvider) context));
      // Pops the parent pushed above, leaving the context's parent stack balanced before the name
      // scope is completed.
      context.PopParent();
      context.AvaloniaNameScope.Complete();
    }

    public static global::Avalonia.Controls.ResourceDictionary CreateNavigationPageResources(global::System.IServiceProvider b)
    {
      global::Avalonia.Controls.ResourceDictionary c = new global::Avalonia.Controls.ResourceDictionary();
      // Populate adds to c in place, so the returned dictionary holds only the entries registered
      // there.
      CheckBoxStyles.PopulateNavigationPageResources(b, c);
      return c;
    }

    public static unsafe void PopulateNumericUpDownResources(global::System.IServiceProvider b, global::Avalonia.Controls.ResourceDictionary c)
    {
      XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(b, new object[1]
      {
        (object) CheckBoxStyles.NumericUpDownContext.Singleton
      }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/NumericUpDown.axaml");
      context.RootObject = c;
      context.IntermediateRoot = c;
      global::Avalonia.Controls.ResourceDictionary resourceDictionary = c;
      context.PushParent(resourceDictionary);
      // A single entry keyed by the NumericUpDown type, with no capacity reservation before it.
      resourceDictionary.AddDeferred((object) typeof (global::Avalonia.Controls.NumericUpDown), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint) (delegate*<global::System.IServiceProvider, object>) &CheckBoxStyles.NumericUpDownClosure.Build_1, (global::System.IServiceProvider) context));
      context.PopParent();
      context.AvaloniaNameScope.Complete();
    }

    public static global::Avalonia.Controls.ResourceDictionary CreateNumericUpDownResources(global::System.IServiceProvider b)
    {
      global::Avalonia.Controls.ResourceDictionary c = new global::Avalonia.Controls.ResourceDictionary();
      CheckBoxStyles.PopulateNumericUpDownResources(b, c);
      return c;
    }
  }
}
