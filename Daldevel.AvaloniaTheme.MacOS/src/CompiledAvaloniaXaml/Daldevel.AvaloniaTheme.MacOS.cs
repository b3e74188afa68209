/*
 * Builds theme resources and styles for Avalonia's menu controls (ContextMenu, Menu, MenuItem,
 * MenuFlyoutPresenter) and for the MultiComboBox controls, each from its own avares resource URI.
 * Each Populate method binds a context to the caller's service provider, an info singleton and
 * that URI, and makes the target object the current parent. It then fills the target with plain
 * values and with deferred factories that call builder methods in the nested Builders classes only
 * when a key is first looked up. Finally it pops the parent and completes the name scope. Each
 * Create method makes an empty root and hands it to its Populate counterpart. The menu path also
 * fills separate Default and Dark theme dictionaries, and it appends four styles only after its
 * resource dictionary is attached.
 */
using System;
using System.ComponentModel;
using Avalonia;
using XamlIl = Avalonia.Markup.Xaml.XamlIl;
namespace CompiledAvaloniaXaml
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class CheckBoxStyles
    {
        /// <summary>
        /// Fills a caller-supplied Styles in a fixed order: the shared resource dictionary
        /// (type-keyed control themes, string-keyed sizes, paths and brushes, plus one dictionary
        /// per theme variant), then four styles, then name-scope completion. The dictionary is
        /// built apart from the styles and attached in one step once it is complete, so the styles
        /// object never exposes a half-filled dictionary.
        /// </summary>
        public static unsafe void PopulateMenuPackStyles(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // The context carries the caller's service provider, the info singleton and the
            // resource URI as the document's base. Every deferred factory below captures this same
            // context, so their builders run later against the same provider.
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context
                = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { CheckBoxStyles.MenuPackXamlInfo.Singleton }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/MenuPack.styles.axaml");
            // Root and intermediate root are both the styles object, and it becomes the first
            // parent on the stack. This push is balanced by the final PopParent, which leaves the
            // stack as it was on entry.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            // Held in a local until every entry is in, then assigned to styles.Resources in a
            // single step.
            global::Avalonia.Controls.ResourceDictionary resources
                = new global::Avalonia.Controls.ResourceDictionary();
            // While this dictionary is the current parent, factories registered into it see it as
            // their enclosing object; it is popped right after its last entry.
            context.PushParent(resources);
            // 47 equals the entries added straight to this dictionary: the ContextMenu theme, the
            // 44 string- and type-keyed entries that follow the two variant blocks, and the
            // MenuItem and HorizontalMenuItem themes. The variant dictionaries live in
            // ThemeDictionaries and are not counted. Pre-sizing only saves regrowth, so a wrong
            // count changes no lookup result.
            resources.EnsureCapacity((resources.Count + 47));
            // Keyed by the ContextMenu type rather than a string, so type-based theme lookups find
            // it. The factory stores a pointer to BuildContextMenuTheme and runs it only on first
            // lookup; the built object then replaces the deferred entry.
            resources.AddDeferred((typeof(global::Avalonia.Controls.ContextMenu)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildContextMenuTheme), context));
            {
                // Both variant blocks write into the same ThemeDictionaries map; because
                // IDictionary.Add rejects an existing key, each variant can be added only once.
                global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant,global::Avalonia.Controls.IThemeVariantProvider> themeDictionaries = (resources.ThemeDictionaries);
                // Default is the fallback variant: a lookup under a variant with no dictionary of
                // its own ends here, so a light theme resolves these values.
                global::Avalonia.Styling.ThemeVariant variant = (global::Avalonia.Styling.ThemeVariant.Default);
                global::Avalonia.Controls.ResourceDictionary lightResources
                    = new global::Avalonia.Controls.ResourceDictionary();
                // This dictionary is made the current parent while its entries are registered and
                // popped before it is stored under its variant.
                context.PushParent(lightResources);
                // 19 is 14 deferred brushes plus 5 plain values, which matches the entries below.
                lightResources.EnsureCapacity((lightResources.Count + 19));
                ((global::Avalonia.Controls.IThemeVariantProvider)lightResources).Key = (global::Avalonia.Styling.ThemeVariant.Default);
                // Each of the 14 brush keys here is registered again in the Dark block with a Dark
                // builder under the identical name. A variant switch therefore changes the brush
                // object while consumers keep the same key.
                lightResources.AddDeferred(("MacOsMenuPopupBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultPopupBackgroundBrush), context));
                lightResources.AddDeferred(("MacOsMenuPopupInnerBorderHighlightBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultPopupInnerBorderHighlightBrush), context));
                lightResources.AddDeferred(("MacOsMenuPopupBorderBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultPopupBorderBrush), context));
                lightResources.AddDeferred(("MacOsMenuItemForegroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultItemForegroundBrush), context));
                lightResources.AddDeferred(("MacOsMenuForegroundHighBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultForegroundHighBrush), context));
                lightResources.AddDeferred(("MacOsMenuForegroundMidLowBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultForegroundMidLowBrush), context));
                lightResources.AddDeferred(("MacOsMenuForegroundLowBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultForegroundLowBrush), context));
                lightResources.AddDeferred(("MacOsMenuAccentForegroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultAccentForegroundBrush), context));
                lightResources.AddDeferred(("MacOsMenuSelectedBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultSelectedBackgroundBrush), context));
                lightResources.AddDeferred(("MacOsMenuPressedBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultPressedBackgroundBrush), context));
                lightResources.AddDeferred(("MacOsMenuItemPointerOverBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultItemPointerOverBackgroundBrush), context));
                lightResources.AddDeferred(("MacOsMenuSeparatorBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultSeparatorBrush), context));
                lightResources.AddDeferred(("MacOsMenuScrollBarButtonArrowForeground"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultScrollBarButtonArrowForeground), context));
                lightResources.AddDeferred(("MacOsMenuScrollBarButtonArrowForegroundPointerOver"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDefaultScrollBarButtonArrowForegroundPointerOver), context));
                // Plain values are stored directly with no factory. This size is 12 in both
                // variants.
                lightResources.Add(("MacOsMenuScrollBarButtonArrowIconFontSize"), (12d));
                // Stored as raw CSS text and not parsed here. Default fill is #000000,
                // pointer-over is #FFFFFF, and the disabled rule covers four class selectors at
                // once.
                lightResources.Add(("MacOsMenuSvgItemDefaultCss"), (".st0 {fill : #000000; }"));
                lightResources.Add(("MacOsMenuSvgItemPointerOverCss"), (".st0 {fill : #FFFFFF; }"));
                lightResources.Add(("MacOsMenuSvgItemDisabledCss"), (".st0, .st1, .st2, .st3 {fill : #B2B2B2; }"));
                // Zero on every side under Default, whereas Dark uses 1, so a border drawn with
                // this thickness appears only under the Dark variant.
                lightResources.Add(("MacOsMenuPopupBorderThickness"), (new global::Avalonia.Thickness(0d, 0d, 0d, 0d)));
                context.PopParent();
                themeDictionaries.Add(variant, (lightResources));
            }
            {
                // Mirrors the Default block for the Dark variant, with the same 19 keys in the
                // same order, so no key resolves under one variant and goes missing under the
                // other.
                global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant,global::Avalonia.Controls.IThemeVariantProvider> themeDictionaries = (resources.ThemeDictionaries);
                global::Avalonia.Styling.ThemeVariant variant = (global::Avalonia.Styling.ThemeVariant.Dark);
                global::Avalonia.Controls.ResourceDictionary darkResources
                    = new global::Avalonia.Controls.ResourceDictionary();
                context.PushParent(darkResources);
                // Same count as the Default block: 14 deferred brushes and 5 plain values.
                darkResources.EnsureCapacity((darkResources.Count + 19));
                ((global::Avalonia.Controls.IThemeVariantProvider)darkResources).Key = (global::Avalonia.Styling.ThemeVariant.Dark);
                // Each brush here uses the Dark builder paired with the Default one registered
                // under the same key.
                darkResources.AddDeferred(("MacOsMenuPopupBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkPopupBackgroundBrush), context));
                darkResources.AddDeferred(("MacOsMenuPopupInnerBorderHighlightBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkPopupInnerBorderHighlightBrush), context));
                darkResources.AddDeferred(("MacOsMenuPopupBorderBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkPopupBorderBrush), context));
                darkResources.AddDeferred(("MacOsMenuItemForegroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkItemForegroundBrush), context));
                darkResources.AddDeferred(("MacOsMenuForegroundHighBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkForegroundHighBrush), context));
                darkResources.AddDeferred(("MacOsMenuForegroundMidLowBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkForegroundMidLowBrush), context));
                darkResources.AddDeferred(("MacOsMenuForegroundLowBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkForegroundLowBrush), context));
                darkResources.AddDeferred(("MacOsMenuAccentForegroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkAccentForegroundBrush), context));
                darkResources.AddDeferred(("MacOsMenuSelectedBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkSelectedBackgroundBrush), context));
                darkResources.AddDeferred(("MacOsMenuPressedBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkPressedBackgroundBrush), context));
                darkResources.AddDeferred(("MacOsMenuItemPointerOverBackgroundBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkItemPointerOverBackgroundBrush), context));
                darkResources.AddDeferred(("MacOsMenuSeparatorBrush"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkSeparatorBrush), context));
                darkResources.AddDeferred(("MacOsMenuScrollBarButtonArrowForeground"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkScrollBarButtonArrowForeground), context));
                darkResources.AddDeferred(("MacOsMenuScrollBarButtonArrowForegroundPointerOver"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildDarkScrollBarButtonArrowForegroundPointerOver), context));
                darkResources.Add(("MacOsMenuScrollBarButtonArrowIconFontSize"), (12d));
                // Same CSS shape as under Default, with different fill colours per state: #B8B8B8
                // default, #DEECF9 pointer-over and #757575 disabled.
                darkResources.Add(("MacOsMenuSvgItemDefaultCss"), (".st0 {fill : #B8B8B8; }"));
                darkResources.Add(("MacOsMenuSvgItemPointerOverCss"), (".st0 {fill : #DEECF9; }"));
                darkResources.Add(("MacOsMenuSvgItemDisabledCss"), (".st0, .st1, .st2, .st3 {fill : #757575; }"));
                // Uniform 1 on all four sides, the only plain value besides the CSS strings that
                // differs from Default.
                darkResources.Add(("MacOsMenuPopupBorderThickness"), (new global::Avalonia.Thickness(1d, 1d, 1d, 1d)));
                context.PopParent();
                // Stored under Dark; the dictionary's own Key was set to the same variant before
                // its entries were added.
                themeDictionaries.Add(variant, (darkResources));
            }
            // Variant-independent entries begin here and go straight into the shared dictionary.
            // Only the font family is deferred; the sizes that follow are plain doubles, Thickness
            // and CornerRadius values.
            resources.AddDeferred(("MacOsMenuFontFamily"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildFontFamily), context));
            resources.Add(("MacOsMenuFontSize"), (13d));
            resources.Add(("MacOsMenuHeaderFontSizeSmall"), (10d));
            resources.Add(("MacOsMenuChevronSize"), (8d));
            resources.Add(("MacOsMenuSelectionCornerRadius"), (new global::Avalonia.CornerRadius(4d, 4d, 4d, 4d)));
            // Thickness takes left, top, right, bottom, so (12, 1, 12, 29) gives 12 on each side,
            // 1 on top and 29 at the bottom.
            resources.Add(("MacOsMenuPopupMargin"), (new global::Avalonia.Thickness(12d, 1d, 12d, 29d)));
            resources.Add(("MacOsMenuPopupInnerBorderThickness"), (new global::Avalonia.Thickness(1d, 1d, 0d, 0d)));
            resources.Add(("MacOsMenuPopupCornerRadius"), (new global::Avalonia.CornerRadius(5d, 5d, 5d, 5d)));
            // Parsed eagerly during population, not on first lookup, into three comma-separated
            // shadows; a malformed string would therefore fail while the styles are being
            // populated.
            resources.Add(("MacOsMenuPopupShadow"), ((global::Avalonia.Media.BoxShadows.Parse(("0 0 1 0 #66000000, 0 0 1.5 00 #4d000000, 0 7 22 0 #40000000")))));
            resources.Add(("MacOsMenuPopupMaxWidth"), ((456d)));
            resources.Add(("MacOsMenuPopupMinHeight"), ((32d)));
            resources.Add(("MacOsMenuPopupPadding"), (new global::Avalonia.Thickness(5d, 2d, 5d, 2d)));
            resources.Add(("MacOsMenuFlyoutPresenterPadding"), (new global::Avalonia.Thickness(0d, 0d, 0d, 0d)));
            resources.Add(("MacOsMenuFlyoutScrollerMargin"), (new global::Avalonia.Thickness(0d, 4d, 0d, 4d)));
            resources.Add(("MacOsMenuHorizontalFlyoutMinWidth"), ((32d)));
            // Offsets are signed doubles stored as-is; the negative ones here are -14, -7, -12 and
            // -10.
            resources.Add(("MacOsMenuSubMenuPopupHorizontalOffset"), ((-14d)));
            resources.Add(("MacOsMenuSubMenuPopupVerticalOffset"), ((-7d)));
            resources.Add(("MacOsMenuPopupHorizontalOffset"), ((-12d)));
            resources.Add(("MacOsMenuPopupVerticalOffset"), ((6d)));
            resources.Add(("MacOsMenuToolBarPopupVerticalOffset"), ((-10d)));
            resources.Add(("MacOsMenuBarPadding"), (new global::Avalonia.Thickness(6d, 6d, 6d, 6d)));
            resources.Add(("MacOsMenuHorizontalFlyoutItemPadding"), (new global::Avalonia.Thickness(8d, 4d, 8d, 7d)));
            resources.Add(("MacOsMenuHorizontalFlyoutItemMargin"), (new global::Avalonia.Thickness(2d, 0d, 2d, 0d)));
            resources.Add(("MacOsMenuItemPadding"), (new global::Avalonia.Thickness(9d, 4d, 7d, 2d)));
            resources.Add(("MacOsMenuItemMinHeight"), ((22d)));
            resources.Add(("MacOsMenuIconPresenterMargin"), (new global::Avalonia.Thickness(0d, 0d, 4d, 0d)));
            resources.Add(("MacOsMenuInputGestureTextMargin"), (new global::Avalonia.Thickness(24d, 0d, 0d, 0d)));
            resources.Add(("MacOsMenuItemIconPadding"), (new global::Avalonia.Thickness(0d, 0d, 0d, 0d)));
            resources.Add(("MacOsMenuToolBarItemPadding"), (new global::Avalonia.Thickness(4d, 0d, 4d, 4d)));
            resources.Add(("MacOsMenuToolBarItemIconPadding"), (new global::Avalonia.Thickness(10d, 5d, 8d, 5d)));
            // Negative margins extend an element past its layout slot. Left and right here (-10,
            // -8) are the exact negatives of MacOsMenuToolBarItemIconPadding's 10 and 8, while top
            // and bottom (-3) differ from its 5.
            resources.Add(("MacOsMenuToolBarItemActiveBackgroundMargin"), (new global::Avalonia.Thickness(-10d, -3d, -8d, -3d)));
            // Compared with MacOsMenuItemPadding (9, 4, 7, 2), only the right (-7) and bottom (-2)
            // are exact negatives; the left (-6) and top (-2) differ.
            resources.Add(("MacOsMenuItemActiveBackgroundMargin"), (new global::Avalonia.Thickness(-6d, -2d, -7d, -2d)));
            resources.Add(("MacOsMenuSeparatorHeight"), ((1d)));
            resources.Add(("MacOsMenuSeparatorPadding"), (new global::Avalonia.Thickness(8d, 5d, 8d, 5d)));
            // The scroll viewer theme, both path geometries and the key-gesture converter are
            // deferred, so each object is created only when its key is first resolved.
            resources.AddDeferred(("MacOsMenuScrollViewer"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildScrollViewerTheme), context));
            resources.AddDeferred(("MacOsMenuChevronPath"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildChevronPath), context));
            resources.AddDeferred(("MacOsMenuCheckMarkPath"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildCheckMarkPath), context));
            // The MenuFlyoutPresenter type key gives the theme that type-based lookups find, while
            // the HorizontalMenuFlyoutPresenter string key is found only by consumers that name
            // it.
            resources.AddDeferred((typeof(global::Avalonia.Controls.MenuFlyoutPresenter)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildMenuFlyoutPresenterTheme), context));
            resources.AddDeferred(("HorizontalMenuFlyoutPresenter"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildHorizontalMenuFlyoutPresenterTheme), context));
            resources.AddDeferred(("DaldevelMacOsTopLevelMenuItemIconTheme"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildTopLevelMenuItemIconTheme), context));
            resources.AddDeferred(("DaldevelMacOsTopLevelMenuItem"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildTopLevelMenuItemTheme), context));
            // The Menu type key gives the theme that type-based lookups find for Menu. The two
            // DaldevelMacOsTopLevelMenuItem entries above are string keys and are resolved only by
            // name.
            resources.AddDeferred((typeof(global::Avalonia.Controls.Menu)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildMenuTheme), context));
            // The converter is built by BuildKeyGestureConverter on first lookup; after that, the
            // built instance is what lookups of this key return.
            resources.AddDeferred(("MacOsMenuKeyGestureConverter"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildKeyGestureConverter), context));
            resources.AddDeferred(("DaldevelMacOsMenuItemIconTheme"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildMenuItemIconTheme), context));
            // Type-keyed default MenuItem theme. HorizontalMenuItem and the
            // DaldevelMacOsTopLevelMenuItem themes apply only where they are referenced by key.
            resources.AddDeferred((typeof(global::Avalonia.Controls.MenuItem)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildMenuItemTheme), context));
            resources.AddDeferred(("HorizontalMenuItem"), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MenuPackBuilders.BuildHorizontalMenuItemTheme), context));
            // Pops the resource dictionary, leaving the styles object as the current parent for
            // the styles created next.
            context.PopParent();
            // Attached only now, after all 47 direct entries and both variant dictionaries are in.
            styles.Resources = (resources);
            // Each style is built with its own root service provider derived from the shared
            // context. They are appended in order 1 to 4, and in Avalonia later styles win over
            // earlier ones when setters tie.
            styles.Add(((global::Avalonia.Styling.IStyle)CreateMenuPackStyle1(XamlIl.Runtime.XamlIlRuntimeHelpers.CreateRootServiceProviderV3(context))));
            styles.Add(((global::Avalonia.Styling.IStyle)CreateMenuPackStyle2(XamlIl.Runtime.XamlIlRuntimeHelpers.CreateRootServiceProviderV3(context))));
            styles.Add(((global::Avalonia.Styling.IStyle)CreateMenuPackStyle3(XamlIl.Runtime.XamlIlRuntimeHelpers.CreateRootServiceProviderV3(context))));
            styles.Add(((global::Avalonia.Styling.IStyle)CreateMenuPackStyle4(XamlIl.Runtime.XamlIlRuntimeHelpers.CreateRootServiceProviderV3(context))));
            // Balances the first PushParent, so the parent stack is back to its state on entry.
            context.PopParent();
            global::Avalonia.StyledElement element;
            // Only a root that is a StyledElement gets the context's name scope attached; for any
            // other root this step is skipped.
            if ((element = ((object)styles as global::Avalonia.StyledElement)) != null)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            // Marks the scope finished once every element built during population has registered
            // its name. Registering further names afterwards is not allowed, so this must stay
            // last.
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new, fully populated Styles. Callers that already own an instance can call
        /// PopulateMenuPackStyles on it instead.
        /// </summary>
        public static global::Avalonia.Styling.Styles CreateMenuPackStyles(global::System.IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles obj = new global::Avalonia.Styling.Styles();
            CheckBoxStyles.PopulateMenuPackStyles(serviceProvider, obj);
            return obj;
        }
        /// <summary>
        /// Same context pattern as the menu path, with its own URI and info singleton. It registers
        /// a single deferred theme keyed by the MultiComboBox type, so no capacity hint is given.
        /// </summary>
        public static unsafe void PopulateMultiComboBoxResources(global::System.IServiceProvider serviceProvider, global::Avalonia.Controls.ResourceDictionary resources)
        {
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context
                = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[] { CheckBoxStyles.MultiComboBoxXamlInfo.Singleton }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/MultiComboBox.axaml");
            context.RootObject = resources;
            context.IntermediateRoot = resources;
            context.PushParent(resources);
            // BuildMultiComboBoxTheme runs only when the MultiComboBox type key is first resolved.
            resources.AddDeferred((typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBox)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MultiComboBoxBuilders.BuildMultiComboBoxTheme), context));
            context.PopParent();
            global::Avalonia.StyledElement element;
            // Same name-scope handling as the menu path: it is attached only when the root is a
            // StyledElement, then completed.
            if ((element = ((object)resources as global::Avalonia.StyledElement)) != null)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new dictionary that holds only the deferred MultiComboBox theme.
        /// </summary>
        public static global::Avalonia.Controls.ResourceDictionary CreateMultiComboBoxResources(global::System.IServiceProvider serviceProvider)
        {
            global::Avalonia.Controls.ResourceDictionary obj = new global::Avalonia.Controls.ResourceDictionary();
            CheckBoxStyles.PopulateMultiComboBoxResources(serviceProvider, obj);
            return obj;
        }
        /// <summary>
        /// Registers three type-keyed deferred themes, one each for MultiComboBoxItem,
        /// MultiComboBoxSelectAllItem and MultiComboBoxGroupHeaderItem. Each control type therefore
        /// resolves its own theme independently, and each builder runs on that type's first lookup.
        /// </summary>
        public static unsafe void PopulateMultiComboBoxItemResources(global::System.IServiceProvider serviceProvider, global::Avalonia.Controls.ResourceDictionary resources)
        {
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context
                = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[] { CheckBoxStyles.MultiComboBoxItemXamlInfo.Singleton }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/MultiComboBoxItem.axaml");
            context.RootObject = resources;
            context.IntermediateRoot = resources;
            context.PushParent(resources);
            // 3 matches the three type-keyed entries registered below.
            resources.EnsureCapacity((resources.Count + 3));
            resources.AddDeferred((typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBoxItem)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MultiComboBoxItemBuilders.BuildMultiComboBoxItemTheme), context));
            resources.AddDeferred((typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBoxSelectAllItem)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MultiComboBoxItemBuilders.BuildSelectAllItemTheme), context));
            resources.AddDeferred((typeof(global::Daldevel.AvaloniaControls.Controls.MultiComboBoxGroupHeaderItem)), XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider,object>)(&CheckBoxStyles.MultiComboBoxItemBuilders.BuildGroupHeaderItemTheme), context));
            context.PopParent();
            global::Avalonia.StyledElement element;
            // The name-scope step is the same as in the other two Populate methods.
            if ((element = ((object)resources as global::Avalonia.StyledElement)) != null)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new dictionary holding the three deferred item themes.
        /// </summary>
        public static global::Avalonia.Controls.ResourceDictionary CreateMultiComboBoxItemResources(global::System.IServiceProvider serviceProvider)
        {
            global::Avalonia.Controls.ResourceDictionary obj = new global::Avalonia.Controls.ResourceDictionary();
            CheckBoxStyles.PopulateMultiComboBoxItemResources(serviceProvider, obj);
            return obj;
        }
    }
}
