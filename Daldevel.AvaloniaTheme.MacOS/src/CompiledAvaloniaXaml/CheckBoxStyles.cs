/*
 * Registers the theme's resources into a caller-supplied ResourceDictionary: control themes keyed
 * by control type, named helper entries keyed by string, and plain layout values. Most entries are
 * added deferred. Each one stores a factory built from a static function pointer in
 * ThemeControlBuilders plus one shared XamlIlContext, and the object is only constructed when the
 * key is first looked up. Fixed numbers such as sizes, opacities, thicknesses and corner radii are
 * added immediately as values. A nested pair of theme-variant dictionaries gives DataGrid brushes
 * separate Dark and Default definitions. The context's parent stack is pushed and popped around
 * each dictionary being filled, so it always names the dictionary currently receiving entries.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class CheckBoxStyles
    {
        /// <summary>
        /// Fills the given dictionary in one pass. Every deferred factory captures the same context
        /// object, so anything a builder later resolves through that context sees the state it
        /// holds once this method returns, not the state at the moment the entry was added.
        /// </summary>
        public static unsafe void PopulateThemeIndex(IServiceProvider serviceProvider, ResourceDictionary resources)
        {
            // The context carries the caller's service provider, one extra parent-stack service
            // object, and the avares URI. The URI is the base URI the context reports to builders,
            // so relative asset references inside the deferred entries resolve against this
            // theme's index file.
            var context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[] { ServiceSingletonHolder.Singleton }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/_index.axaml");
            // Both root slots point at the target dictionary before any entry is added, so a
            // builder that asks the context for its root gets this dictionary back, even though
            // the builder runs much later.
            context.RootObject = resources;
            context.IntermediateRoot = resources;
            // This first push makes the outer dictionary the current parent. It is popped near the
            // end of the method, after the last entry, so the push and pop calls stay balanced.
            context.PushParent(resources);
            // Reserves room for 162 more entries on top of whatever the dictionary already holds.
            // The adds that follow then fill pre-sized storage instead of growing it step by step.
            if (resources != null)
                resources.EnsureCapacity(resources.Count + 162);
            // Every AddDeferred call follows the same pattern. Builder turns a static build method
            // into a native-sized pointer, and DeferredTransformationFactoryV3 pairs it with the
            // shared context. AddDeferred stores that pair under the key without running it, so an
            // unused theme is never constructed.
            resources.AddDeferred(typeof(global::Avalonia.Controls.AutoCompleteBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_1), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Button), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_3), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Calendar), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_5), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.CalendarButton), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_7), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.CalendarDayButton), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_9), context));
            // Entries keyed by a Type, such as CheckBox here, are the ones Avalonia finds when a
            // control looks up the default theme for its style key type. Replacing or removing one
            // of these lines changes the default look of every control of that type under this
            // dictionary.
            resources.AddDeferred(typeof(global::Avalonia.Controls.CheckBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_11), context));
            // Controls from the Daldevel.AvaloniaControls library are registered in the same
            // dictionary as the stock Avalonia controls. An app using this dictionary therefore
            // picks up themes for both sets together.
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.CheckBoxListBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_13), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.ColorSpectrum), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_14), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ComboBoxItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_16), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ContextMenu), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_18), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.DropDownButton), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_20), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Embedding.EmbeddableControlRoot), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_23), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.FlyoutPresenter), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_25), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.GridSplitter), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_27), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.GroupedTileListBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_30), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.GroupedTileListBoxItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_31), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ListBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_32), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ListBoxItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_34), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_36), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.NumericUpDown), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_39), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.RadioButton), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_41), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ScrollViewer), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_43), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Separator), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_45), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.TabControl), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_47), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.TabItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_51), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.TextBlock), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_54), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ToggleSwitch), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_55), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ToolTip), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_57), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.TreeView), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_59), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Window), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_61), context));
            // A string key instead of a Type means this entry is never applied automatically. It
            // is only reached when other markup asks for it by this exact name, so renaming the
            // key breaks those lookups without any error at this point.
            resources.AddDeferred("FluentButtonSpinnerRepeatButton", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_63), context));
            // The ButtonSpinner theme sits next to the named repeat-button entry above. Both are
            // deferred, so neither is built here, and the order of these two adds does not decide
            // which one is constructed first.
            resources.AddDeferred(typeof(global::Avalonia.Controls.ButtonSpinner), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_65), context));
            resources.AddDeferred("DatePickerButton", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_67), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.CalendarDatePicker), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_69), context));
            resources.AddDeferred("FluentCalendarButton", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_74), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.CalendarItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_76), context));
            // These four named entries are supporting resources registered just before the
            // ClosableTag theme at the type key below. Their keys must stay exactly as written for
            // any lookup by name to find them.
            resources.AddDeferred("ClosableTagCloseIconGlyph", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_79), context));
            resources.AddDeferred("ClosableTagBorder", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_80), context));
            resources.AddDeferred("ClosableTagBackground", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_81), context));
            resources.AddDeferred("ClosableTagForeground", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_82), context));
            // Type-keyed theme for the library's ClosableTag control. The Type key makes it the
            // control's default theme.
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.ClosableTag), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_83), context));
            // Plain Add stores the value at once instead of a factory. PlacementMode.Top is an
            // enum, so it is boxed into the dictionary and is the same value on every lookup.
            resources.Add("ColorPickerFlyoutPlacement", global::Avalonia.Controls.PlacementMode.Top);
            // Type-keyed theme for ColorPicker. The placement value added just above is a plain
            // entry in the same dictionary and sits beside this theme.
            resources.AddDeferred(typeof(global::Avalonia.Controls.ColorPicker), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_85), context));
            // A converter registered under a string key as a deferred entry. It is only
            // constructed the first time something looks up "AccentColorConverter".
            resources.AddDeferred("AccentColorConverter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_91), context));
            // Width 80.0 and height 40.0 are stored as doubles, so they suit double-typed
            // properties such as Width and Height. An integer literal here would box as int
            // instead.
            resources.Add("ColorPreviewerAccentSectionWidth", 80.0);
            resources.Add("ColorPreviewerAccentSectionHeight", 40.0);
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.ColorPreviewer), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_92), context));
            // The slider size and track size are both 20.0, and both corner radii below are 10.0
            // on every corner. Half of 20 is 10, so an element of that size with those radii gets
            // fully rounded ends.
            resources.Add("ColorSliderSize", 20.0);
            resources.Add("ColorSliderTrackSize", 20.0);
            // The four CornerRadius arguments are top-left, top-right, bottom-right and
            // bottom-left. All four are 10.0 here, so every corner is rounded the same way.
            resources.Add("ColorSliderCornerRadius", new Avalonia.CornerRadius(10.0, 10.0, 10.0, 10.0));
            resources.Add("ColorSliderTrackCornerRadius", new Avalonia.CornerRadius(10.0, 10.0, 10.0, 10.0));
            // The named slider thumb theme is added before the ColorSlider type key. Because both
            // are deferred, this order is only about readability and not about which one gets
            // built first.
            resources.AddDeferred("ColorSliderThumbTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_94), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.ColorSlider), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_96), context));
            // Three converters and a number-format entry, all deferred and keyed by name. None of
            // them is created until its key is requested.
            resources.AddDeferred("ContrastBrushConverter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_103), context));
            resources.AddDeferred("ColorToDisplayNameConverter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_104), context));
            resources.AddDeferred("DoNothingForNullConverter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_105), context));
            resources.AddDeferred("ColorViewComponentNumberFormat", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_106), context));
            // Fixed ColorView layout numbers, stored as doubles: a tab strip height of 48.0, a
            // component label width of 30.0 and a text input width of 80.0.
            resources.Add("ColorViewTabStripHeight", 48.0);
            resources.Add("ColorViewComponentLabelWidth", 30.0);
            resources.Add("ColorViewComponentTextInputWidth", 80.0);
            // Icon geometries are deferred too, so their path data is only turned into objects
            // when an icon first asks for them.
            resources.AddDeferred("ColorViewSpectrumIconGeometry", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_107), context));
            resources.AddDeferred("ColorViewPaletteIconGeometry", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_108), context));
            resources.AddDeferred("ColorViewComponentsIconGeometry", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_109), context));
            // Uniform 3.0 radius on all four corners of the ColorView tab background.
            resources.Add("ColorViewTabBackgroundCornerRadius", new Avalonia.CornerRadius(3.0, 3.0, 3.0, 3.0));
            // These named sub-themes for ListBox, ListBoxItem, RadioButton and TabItem are
            // registered ahead of the ColorView type key that follows them.
            resources.AddDeferred("ColorViewPaletteListBoxTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_110), context));
            resources.AddDeferred("ColorViewPaletteListBoxItemTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_112), context));
            resources.AddDeferred("ColorViewColorModelRadioButtonTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_114), context));
            resources.AddDeferred("ColorViewTabItemTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_116), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ColorView), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_118), context));
            // These two named entries sit beside the ComboBox type key below. Because they use
            // string keys, they only take effect where something asks for them by name.
            resources.AddDeferred("PopUpToggleButton", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_123), context));
            resources.AddDeferred("ComboBoxEditableTextBox", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_125), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.ComboBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_126), context));
            // Both this variable and the one used later for the Default block read the same
            // ThemeDictionaries collection from the outer dictionary. Both the Dark and Default
            // sub-dictionaries therefore end up in one collection, under different keys.
            var darkThemeDictionaries = resources.ThemeDictionaries;
            var darkKey = global::Avalonia.Styling.ThemeVariant.Dark;
            // A fresh, empty dictionary. Its Count is zero at this point, so the capacity call
            // below reserves room for exactly 20 entries.
            var darkResources = new global::Avalonia.Controls.ResourceDictionary();
            // Pushing the inner dictionary makes it the current parent while its entries are
            // added. The outer dictionary stays one level below on the stack.
            context.PushParent(darkResources);
            // There are 20 AddDeferred calls in this Dark block, so the reserved capacity matches
            // the number of entries that follow.
            darkResources.EnsureCapacity(darkResources.Count + 20);
            ((Avalonia.Controls.IThemeVariantProvider)darkResources).Key = global::Avalonia.Styling.ThemeVariant.Dark;
            // The Dark block and the Default block define the same 20 keys, each with its own
            // builder. When the active variant is Dark, lookups find these entries first, and the
            // Default copies act as the fallback.
            darkResources.AddDeferred("DataGridColumnHeaderForegroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_131), context));
            darkResources.AddDeferred("DataGridColumnHeaderBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_132), context));
            darkResources.AddDeferred("DataGridColumnHeaderHoveredBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_133), context));
            darkResources.AddDeferred("DataGridColumnHeaderPressedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_134), context));
            darkResources.AddDeferred("DataGridColumnHeaderDraggedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_135), context));
            darkResources.AddDeferred("DataGridRowGroupHeaderBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_136), context));
            darkResources.AddDeferred("DataGridRowGroupHeaderPressedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_137), context));
            darkResources.AddDeferred("DataGridRowGroupHeaderForegroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_138), context));
            darkResources.AddDeferred("DataGridRowGroupHeaderHoveredBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_139), context));
            // Uses the same deferred pattern as the surrounding brushes, even though its key ends
            // in "Color" rather than "Brush".
            darkResources.AddDeferred("DataGridRowHoveredBackgroundColor", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_140), context));
            darkResources.AddDeferred("DataGridRowInvalidBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_141), context));
            darkResources.AddDeferred("DataGridRowSelectedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_142), context));
            darkResources.AddDeferred("DataGridRowSelectedHoveredBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_143), context));
            darkResources.AddDeferred("DataGridRowSelectedUnfocusedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_144), context));
            darkResources.AddDeferred("DataGridRowSelectedHoveredUnfocusedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_145), context));
            darkResources.AddDeferred("DataGridCellFocusVisualPrimaryBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_146), context));
            darkResources.AddDeferred("DataGridCellFocusVisualSecondaryBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_147), context));
            darkResources.AddDeferred("DataGridCellInvalidBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_148), context));
            darkResources.AddDeferred("DataGridGridLinesBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_149), context));
            darkResources.AddDeferred("DataGridDetailsPresenterBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_150), context));
            // Pops the Dark dictionary so the outer dictionary becomes the current parent again
            // before the next variant is pushed. Skipping this pop would leave the stack
            // unbalanced for everything that follows.
            context.PopParent();
            // The sub-dictionary is attached only after it has been filled and popped, so it
            // enters the collection already complete.
            darkThemeDictionaries.Add(darkKey, darkResources);
            var defaultThemeDictionaries = resources.ThemeDictionaries;
            // ThemeVariant.Default is the variant lookups fall back to when the active variant,
            // for example Light, has no dictionary of its own. These entries are therefore what
            // non-Dark themes use.
            var defaultKey = global::Avalonia.Styling.ThemeVariant.Default;
            var defaultResources = new global::Avalonia.Controls.ResourceDictionary();
            context.PushParent(defaultResources);
            // Same setup as the Dark block: an empty dictionary, room for its 20 entries, and its
            // variant key set before any add.
            defaultResources.EnsureCapacity(defaultResources.Count + 20);
            ((Avalonia.Controls.IThemeVariantProvider)defaultResources).Key = global::Avalonia.Styling.ThemeVariant.Default;
            // Same 20 keys as the Dark block, in the same order, but with separate builders, so
            // each variant builds its own objects.
            defaultResources.AddDeferred("DataGridColumnHeaderForegroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_151), context));
            defaultResources.AddDeferred("DataGridColumnHeaderBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_152), context));
            defaultResources.AddDeferred("DataGridColumnHeaderHoveredBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_153), context));
            defaultResources.AddDeferred("DataGridColumnHeaderPressedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_154), context));
            defaultResources.AddDeferred("DataGridColumnHeaderDraggedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_155), context));
            defaultResources.AddDeferred("DataGridRowGroupHeaderBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_156), context));
            defaultResources.AddDeferred("DataGridRowGroupHeaderPressedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_157), context));
            defaultResources.AddDeferred("DataGridRowGroupHeaderForegroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_158), context));
            defaultResources.AddDeferred("DataGridRowGroupHeaderHoveredBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_159), context));
            defaultResources.AddDeferred("DataGridRowHoveredBackgroundColor", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_160), context));
            defaultResources.AddDeferred("DataGridRowInvalidBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_161), context));
            defaultResources.AddDeferred("DataGridRowSelectedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_162), context));
            defaultResources.AddDeferred("DataGridRowSelectedHoveredBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_163), context));
            defaultResources.AddDeferred("DataGridRowSelectedUnfocusedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_164), context));
            defaultResources.AddDeferred("DataGridRowSelectedHoveredUnfocusedBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_165), context));
            defaultResources.AddDeferred("DataGridCellFocusVisualPrimaryBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_166), context));
            defaultResources.AddDeferred("DataGridCellFocusVisualSecondaryBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_167), context));
            defaultResources.AddDeferred("DataGridCellInvalidBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_168), context));
            defaultResources.AddDeferred("DataGridGridLinesBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_169), context));
            defaultResources.AddDeferred("DataGridDetailsPresenterBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_170), context));
            // Balances the push for the Default dictionary. After this pop the outer dictionary is
            // the current parent again.
            context.PopParent();
            // The second sub-dictionary is added to the same ThemeDictionaries collection as Dark,
            // under the Default key.
            defaultThemeDictionaries.Add(defaultKey, defaultResources);
            // Opacities 0.6 and 0.8 are plain doubles in the 0 to 1 range, stored directly rather
            // than deferred.
            resources.Add("ListAccentLowOpacity", 0.6);
            resources.Add("ListAccentMediumOpacity", 0.8);
            // Minimum width of 32.0 as a double.
            resources.Add("DataGridSortIconMinWidth", 32.0);
            // The two group-header icon paths are deferred, so their geometry objects are only
            // made when a group header first asks for them.
            resources.AddDeferred("DataGridRowGroupHeaderIconClosedPath", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_171), context));
            resources.AddDeferred("DataGridRowGroupHeaderIconOpenedPath", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_172), context));
            // These DataGrid entries live in the outer dictionary rather than in a variant
            // dictionary, so they resolve the same way whichever theme variant is active.
            resources.AddDeferred("DataGridRowBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_173), context));
            // The four selected-row opacities are deferred entries rather than plain doubles like
            // the list opacities above, so their values come from their builders.
            resources.AddDeferred("DataGridRowSelectedBackgroundOpacity", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_174), context));
            resources.AddDeferred("DataGridRowSelectedHoveredBackgroundOpacity", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_175), context));
            resources.AddDeferred("DataGridRowSelectedUnfocusedBackgroundOpacity", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_176), context));
            resources.AddDeferred("DataGridRowSelectedHoveredUnfocusedBackgroundOpacity", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_177), context));
            resources.AddDeferred("DataGridCellBackgroundBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_178), context));
            resources.AddDeferred("DataGridCurrencyVisualPrimaryBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_179), context));
            resources.AddDeferred("DataGridFillerColumnGridLinesBrush", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_180), context));
            // Named TextBlock and TextBox themes for cells are registered just before the
            // DataGridCell type key below.
            resources.AddDeferred("DataGridCellTextBlockTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_181), context));
            resources.AddDeferred("DataGridCellTextBoxTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_182), context));
            // The DataGrid part themes are keyed by their own control types, so each part gets its
            // theme on its own through type-key lookup.
            resources.AddDeferred(typeof(global::Avalonia.Controls.DataGridCell), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_183), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.DataGridColumnHeader), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_185), context));
            // "DataGridTopLeftColumnHeader" is a string key, unlike the DataGridColumnHeader type
            // key above it, so it only applies where it is requested by name.
            resources.AddDeferred("DataGridTopLeftColumnHeader", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_187), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.DataGridRowHeader), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_189), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.DataGridRow), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_191), context));
            resources.AddDeferred("DataGridRowGroupExpanderButtonTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_193), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.DataGridRowGroupHeader), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_195), context));
            // The DataGrid itself is registered after all of its part themes and brushes. Being
            // deferred, it is built only when a DataGrid first asks for its theme.
            resources.AddDeferred(typeof(global::Avalonia.Controls.DataGrid), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_197), context));
            // DataValidationErrors gets a type-keyed default theme here. The string-keyed
            // "TooltipDataValidationErrors" entry below is a separate alternative that is only
            // used where requested by name.
            resources.AddDeferred(typeof(global::Avalonia.Controls.DataValidationErrors), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_200), context));
            resources.AddDeferred("TooltipDataValidationErrors", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_203), context));
            // Thickness arguments are left, top, right and bottom. This gives 10 on the left, 5 on
            // the top and bottom, and 0 on the right.
            resources.Add("EditableComboBoxPadding", new Avalonia.Thickness(
                10.0, 5.0, 0.0, 5.0
            ));
            // Minimum width of 100.0, and height 22.0 for both the box and its items. All three
            // are stored as doubles.
            resources.Add("EditableComboBoxMinWidth", 100.0);
            resources.Add("EditableComboBoxHeight", 22.0);
            resources.Add("EditableComboBoxItemsHeight", 22.0);
            // Three type-keyed entries for the item type, the nested InnerComboBox type and the
            // outer EditableComboBox. Each nested type has its own key, so each one gets a
            // separate theme.
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.EditableComboBoxItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_206), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.EditableComboBox.InnerComboBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_209), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.EditableComboBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_214), context));
            // Minimum height of 39.0 as a double.
            resources.Add("ExpanderMinHeight", 39.0);
            // 16 on the left only, with 0 on the other three sides.
            resources.Add("ExpanderHeaderPadding", new Avalonia.Thickness(
                16.0, 0.0, 0.0, 0.0
            ));
            // All four sides are 0, which gives no border.
            resources.Add("ExpanderChevronBorderThickness", new Avalonia.Thickness(
                0.0, 0.0, 0.0, 0.0
            ));
            // 23 on the left and 19 on the right, with nothing on the top or bottom. That is 42 of
            // horizontal space around the chevron in total.
            resources.Add("ExpanderChevronMargin", new Avalonia.Thickness(
                23.0, 0.0, 19.0, 0.0
            ));
            // Chevron width of 10.0 as a double.
            resources.Add("ExpanderChevronWidth", 10.0);
            // The borderless variant uses a smaller left header padding of 3 instead of 16.
            resources.Add("BorderlessExpanderHeaderPadding", new Avalonia.Thickness(
                3.0, 0.0, 0.0, 0.0
            ));
            // Only the right side is non-zero, at 10.
            resources.Add("BorderlessExpanderChevronMargin", new Avalonia.Thickness(
                0.0, 0.0, 10.0, 0.0
            ));
            // Only the bottom side is 1, so only a bottom border line is drawn.
            resources.Add("BorderlessExpanderBottomBorderThickness", new Avalonia.Thickness(
                0.0, 0.0, 0.0, 1.0
            ));
            // A uniform 16 on all four sides.
            resources.Add("ExpanderContentPadding", new Avalonia.Thickness(
                16.0, 16.0, 16.0, 16.0
            ));
            // Each of these four thicknesses is 0.6 on three sides and 0 on one. Down has no top,
            // Up has no bottom, Left has no right, and Right has no left. The open side is the one
            // that would sit against the header in that direction.
            resources.Add("ExpanderContentDownBorderThickness", new Avalonia.Thickness(
                0.6, 0.0, 0.6, 0.6
            ));
            // Up variant: 0.6 on the left, top and right, with 0 on the bottom.
            resources.Add("ExpanderContentUpBorderThickness", new Avalonia.Thickness(
                0.6, 0.6, 0.6, 0.0
            ));
            // Left variant: 0.6 on the left, top and bottom, with 0 on the right.
            resources.Add("ExpanderContentLeftBorderThickness", new Avalonia.Thickness(
                0.6, 0.6, 0.0, 0.6
            ));
            // Right variant: 0.6 on the top, right and bottom, with 0 on the left.
            resources.Add("ExpanderContentRightBorderThickness", new Avalonia.Thickness(
                0.0, 0.6, 0.6, 0.6
            ));
            // A base toggle-button theme followed by one per direction (Up, Down, Left, Right),
            // all keyed by name. The Expander type key after them is registered once for all
            // directions.
            resources.AddDeferred("ExpanderToggleButtonTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_215), context));
            resources.AddDeferred("ExpanderToggleButtonUpTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_217), context));
            resources.AddDeferred("ExpanderToggleButtonDownTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_218), context));
            resources.AddDeferred("ExpanderToggleButtonLeftTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_219), context));
            resources.AddDeferred("ExpanderToggleButtonRightTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_220), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Expander), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_221), context));
            // A uniform 1.0 on all four sides.
            resources.Add("HyperlinkButtonBorderThemeThickness", new Avalonia.Thickness(
                1.0, 1.0, 1.0, 1.0
            ));
            // The text decorations entry is deferred and named, and it is registered before the
            // HyperlinkButton type key.
            resources.AddDeferred("HyperlinkButtonTextDecorations", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_223), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.HyperlinkButton), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_224), context));
            // Named themes for top-level menu items and their icons, registered ahead of the Menu
            // type key.
            resources.AddDeferred("DaldevelMacOsTopLevelMenuItemIconTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_226), context));
            resources.AddDeferred("DaldevelMacOsTopLevelMenuItem", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_228), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Menu), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_231), context));
            // MenuFlyoutPresenter is type-keyed. The "HorizontalMenuFlyoutPresenter" entry below
            // is a named alternative that only applies where it is requested.
            resources.AddDeferred(typeof(global::Avalonia.Controls.MenuFlyoutPresenter), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_233), context));
            resources.AddDeferred("HorizontalMenuFlyoutPresenter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_235), context));
            // A converter under a string key. Like the other converters, it is created only on
            // first lookup.
            resources.AddDeferred("MacOsMenuKeyGestureConverter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_237), context));
            resources.AddDeferred("DaldevelMacOsMenuItemIconTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_238), context));
            // MenuItem gets a type-keyed default theme here. "HorizontalMenuItem" below is a named
            // alternative.
            resources.AddDeferred(typeof(global::Avalonia.Controls.MenuItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_240), context));
            resources.AddDeferred("HorizontalMenuItem", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_245), context));
            // Three library item types for MultiComboBox each get their own type key, so regular,
            // select-all and group-header items can be themed separately.
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBoxItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_246), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBoxSelectAllItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_248), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBoxGroupHeaderItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_250), context));
            // The named thumb and page-button themes are registered before the ScrollBar type key.
            resources.AddDeferred("ScrollBarThumbTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_252), context));
            resources.AddDeferred("ScrollBarPageButtonTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_254), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.Primitives.ScrollBar), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_256), context));
            // Primary size 28.0, secondary size 22.0 and separator width 0.5, all stored as
            // doubles.
            resources.Add("SplitButtonPrimaryButtonSize", 28.0);
            resources.Add("SplitButtonSecondaryButtonSize", 22.0);
            resources.Add("SplitButtonSeparatorWidth", 0.5);
            // The named part theme is registered before the SplitButton type key.
            resources.AddDeferred("MacOsSplitButtonPartTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_259), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.SplitButton), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_261), context));
            // All four sides are 0, which gives no item margin for top placement.
            resources.Add("TabPaneTopPlacementItemMargin", new Avalonia.Thickness(
                0.0, 0.0, 0.0, 0.0
            ));
            // A named "TabPaneTheme" and a type-keyed TabPane entry sit side by side. Only the
            // type-keyed one applies to TabPane controls automatically.
            resources.AddDeferred("TabPaneTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_263), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.TabPane), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_265), context));
            // An underscore-joined string key. Lookups must spell it exactly as written.
            resources.AddDeferred("TabPane_TabItem", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_266), context));
            // TagInput is type-keyed, and its named TextBox theme follows just after it.
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.TagInput), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_267), context));
            resources.AddDeferred("TagInputTextBoxTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_270), context));
            // Two named context flyouts for text boxes, one default and one horizontal. Each is
            // created only when first looked up.
            resources.AddDeferred("DefaultTextBoxContextFlyout", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_272), context));
            resources.AddDeferred("HorizontalTextBoxContextFlyout", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_273), context));
            // Named button and toggle-button themes are registered ahead of the TextBox type key.
            resources.AddDeferred("FluentTextBoxButton", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_274), context));
            resources.AddDeferred("FluentTextBoxToggleButton", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_276), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.TextBox), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_278), context));
            // A named inner TextBox theme is registered before the TimePickerUpDown type key.
            resources.AddDeferred("MacOSTimePickerUpDownInnerTextBoxTheme", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_282), context));
            resources.AddDeferred(typeof(global::Daldevel.AvaloniaControls.Controls.TimePickerUpDown), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_284), context));
            // A converter and a chevron entry, both named and deferred, are registered before the
            // TreeViewItem type key, which is the last entry added.
            resources.AddDeferred("TreeViewItemLeftMarginConverter", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_286), context));
            resources.AddDeferred("FluentTreeViewExpandCollapseChevron", XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_287), context));
            resources.AddDeferred(typeof(global::Avalonia.Controls.TreeViewItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>(Builder(&ThemeControlBuilders.Build_289), context));
            // Balances the first push of the outer dictionary, so the parent stack is back where
            // it started.
            context.PopParent();
            // The root is checked against StyledElement before a name scope is attached to it, so
            // only roots of that type get one.
            object root = resources;
            if (root is global::Avalonia.StyledElement styledRoot)
                global::Avalonia.Controls.NameScope.SetNameScope(styledRoot, context.AvaloniaNameScope);
            // Completes the shared name scope once all entries are in place, so later lookups
            // through the context see it as finished.
            context.AvaloniaNameScope.Complete();

            // Casts the static build method's function pointer to nint, the form the deferred
            // factory takes. The pointer targets a static method, so it does not depend on any
            // instance staying alive.
            static nint Builder(delegate*<IServiceProvider, object> build) => (nint)build;
        }
    }
}
