#pragma warning disable 1591

namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class CheckBoxStyles
    {
        /// <summary>
        /// Creates a resource dictionary and fills it with the resources defined in XAML.
        /// </summary>
        public static global::Avalonia.Controls.ResourceDictionary CreateResourceDictionary(global::System.IServiceProvider sp)
        {
            // Each call builds a new dictionary, so merges never share instances.
            var resources = new global::Avalonia.Controls.ResourceDictionary();
            // The dictionary is populated in place by pg before being returned, so callers receive
            // it already filled; pg's behaviour is not shown here.
            pg(sp, resources);
            return resources;
        }
    }
}
#pragma warning restore 1591
