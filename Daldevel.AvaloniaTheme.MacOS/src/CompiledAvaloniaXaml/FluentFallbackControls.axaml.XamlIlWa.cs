/*
 * Fills a caller-supplied Avalonia Styles object with one ResourceDictionary of theme resources,
 * keyed either by a control Type or by a string name. Populate creates one XAML context that
 * carries the service provider and an avares URI, and pushes the styles object and the new
 * dictionary onto that context's parent stack. It then adds every entry in a single fixed pass.
 * Sizes, thicknesses, corner radii, grid lengths and durations are stored at once, while the other
 * entries go through AddDeferred with a pointer to a static builder and the same shared context,
 * so each object is built only when its key is first resolved. Along the way it attaches one
 * merged include and three theme-variant dictionaries (Light, Default and Dark), then unwinds the
 * stack, assigns the dictionary as the styles object's Resources and completes the context's name
 * scope.
 */
#pragma warning disable 1591
namespace CompiledAvaloniaXaml
{
    public partial class CheckBoxStyles
    {
        /// <summary>
        /// Takes the service provider that every deferred builder later receives through the shared
        /// context, and the Styles instance to fill; nothing is returned, and the result lands on
        /// styles.Resources. The method must be unsafe because each AddDeferred call takes a static
        /// method's address with the &amp; operator and casts it to the managed function pointer
        /// type delegate*&lt;IServiceProvider, object&gt;, then to nint. The language allows both
        /// of those only in an unsafe context.
        /// </summary>
        public static unsafe void Populate(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // One context is created and passed by reference to every
            // DeferredTransformationFactoryV3 call below, so all deferred entries share this
            // single object. That includes the service provider given to Populate and the
            // one-element object array holding CheckBoxStyles.SharedInstanceHolder.Singleton. The
            // avares string names the markup resource this content comes from and is handed to the
            // context; Populate itself never reads it again.
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { CheckBoxStyles.SharedInstanceHolder.Singleton }, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/FluentFallbackControls.axaml");
            // RootObject and IntermediateRoot both refer to the caller's styles instance. Every
            // factory below captures the context object itself rather than a snapshot of these
            // properties, so a builder that runs later reads whatever the properties hold at that
            // moment.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // root, stylesParent and resourceOwner are all the same object as the styles
            // parameter. The casts to Styles cannot fail and change nothing at run time, because
            // the parameter already has that static type. Three names exist only so that each
            // later step can refer to the role it plays.
            global::Avalonia.Styling.Styles root = (global::Avalonia.Styling.Styles)(styles);
            global::Avalonia.Styling.Styles stylesParent = (global::Avalonia.Styling.Styles)(root);
            // This is the first of two pushes onto the context's parent stack. It is matched by
            // the second PopParent at the end of the method, which keeps pushes and pops at two
            // each. If any Add below throws, the exception leaves Populate with both items still
            // pushed, since no finally block pops them.
            context.PushParent(stylesParent);
            // The owner whose Resources property receives the finished dictionary. It is the same
            // styles object again, so the assignment at the end attaches the dictionary directly
            // to the caller's Styles.
            global::Avalonia.Styling.Styles resourceOwner = (global::Avalonia.Styling.Styles)(stylesParent);
            // The root dictionary is filled completely before it is assigned to
            // resourceOwner.Resources at the end. The styles object therefore never exposes a
            // half-built dictionary through its Resources property while Populate is still
            // running.
            global::Avalonia.Controls.ResourceDictionary resources = new global::Avalonia.Controls.ResourceDictionary();
            // capacityTarget is a scratch reference reused for each of the four dictionaries built
            // here (root, Light, Default and Dark), only to call EnsureCapacity on each. Here it
            // also serves as the object pushed second onto the parent stack.
            global::Avalonia.Controls.ResourceDictionary capacityTarget = (global::Avalonia.Controls.ResourceDictionary)(resources);
            // The second push is the first to be popped: the PopParent just before Resources is
            // assigned removes this dictionary and leaves the styles object on top.
            context.PushParent(capacityTarget);
            global::Avalonia.Controls.ResourceDictionary dictionary = (global::Avalonia.Controls.ResourceDictionary)(capacityTarget);
            // After this line, dictionary, capacityTarget and resources are one instance. The
            // as-cast cannot yield null, because resources was created a few lines earlier as a
            // ResourceDictionary, so the guarded EnsureCapacity call always runs.
            capacityTarget = (dictionary as global::Avalonia.Controls.ResourceDictionary);
            if (capacityTarget != null)
            {
                // The dictionary is brand new, so Count is 0 and this reserves room for exactly
                // 153 entries. That lets the long run of Add and AddDeferred calls below fill it
                // without repeated regrowth of the backing store. The reserve affects allocation
                // only: as with an ordinary dictionary, adding past it still works and simply
                // costs a resize.
                capacityTarget.EnsureCapacity(((int)(capacityTarget.Count + 153)));
            }

            // Keyed by the CarouselPage Type rather than by a string. Avalonia finds a control's
            // default theme by looking up a resource keyed by the control's style key, which is
            // normally its own Type. So if Build_1 returns a ControlTheme, a CarouselPage that
            // sets no explicit Theme picks it up. Build_1 is not called here: the factory wraps
            // its address together with the shared context, and the call happens when the key is
            // first resolved.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.CarouselPage))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_1), context));
            // Type keys are matched by equality of the Type object, as any dictionary key is. The
            // ContentPage entry therefore answers a lookup for ContentPage itself, not for some
            // other Type, even a related one.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.ContentPage))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_3), context));
            // A Type key and a string key never collide, even when the string spells the type's
            // name. For example, typeof(Carousel) and "Carousel" would be two separate entries in
            // this dictionary.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Carousel))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_5), context));
            // Each builder pointer is cast first to the exact function-pointer signature,
            // IServiceProvider in and object out, and only then to nint. A builder with a
            // different signature would therefore fail to compile here, rather than fail when the
            // resource is resolved.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.ItemsControl))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_7), context));
            // The type argument object on DeferredTransformationFactoryV3 matches the builder
            // signature's object return. The deferred value's static type is object, and whoever
            // reads the resource must cast it to the type they expect.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Label))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_9), context));
            // The first string-keyed entry in this dictionary. A string key is found only by a
            // lookup that uses the same string, such as a StaticResource or DynamicResource
            // reference with this name. With the default object comparer, string keys compare
            // ordinally and are case-sensitive.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentMenuScrollViewer")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_11), context));
            // The casts to System.Type before typeof values, and to System.Object before string
            // literals, only select AddDeferred's object key parameter. They do not alter the
            // key's value or identity.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Notifications.NotificationCard))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_13), context));
            // OverlayPopupHost and PopupRoot get separate Type-keyed entries. A lookup by either
            // Type finds only its own entry, so changing one does not affect the other.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.OverlayPopupHost))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_15), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.PopupRoot))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_17), context));
            // Each deferred entry gets its own factory object, but every one of them refers to the
            // same context instance created at the top of Populate.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.PathIcon))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_19), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.RepeatButton))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_21), context));
            // The TabStrip entry is keyed by the Primitives namespace type. The Type object is
            // what counts, so a different class with the same short name in another namespace
            // would be a distinct key.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.TabStrip))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_23), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TransitioningContentControl))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_26), context));
            // WindowNotificationManager sits in the Notifications namespace like NotificationCard
            // above. Each has its own Type key, and neither entry stands in for the other.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Notifications.WindowNotificationManager))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_28), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.RefreshContainer))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_32), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.RefreshVisualizer))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_34), context));
            // ThemeVariantScope has an entry here like any other control type. This is separate
            // from the ThemeDictionaries attached further down, which hold variant-specific values
            // for string keys, not for Type keys.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.ThemeVariantScope))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_37), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.HeaderedContentControl))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_38), context));
            // This ends the first run of Type-keyed entries. Next comes the merged include,
            // followed by the first values that are stored immediately instead of being deferred.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.ToggleButton))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_40), context));
            // The include is attached as a merged provider rather than copied in. Its resources
            // stay in their own object, and a lookup on this dictionary that misses its own
            // entries can be answered through it. The object initializer sets Source to the
            // ManagedFileChooser.axaml avares URI first, then TriggerNamespace to
            // "Avalonia.Dialogs". UriKind.RelativeOrAbsolute accepts either form, and this string
            // parses as absolute because it carries a scheme.
            dictionary.MergedDictionaries.Add(
            ((global::Avalonia.Controls.IResourceProvider)(new global::Daldevel.AvaloniaControls.Styling.DeferredResourceInclude()
            {Source = new global::System.Uri("avares://Daldevel.AvaloniaTheme.MacOS/Controls/ManagedFileChooser.axaml", global::System.UriKind.RelativeOrAbsolute)
            , 
            TriggerNamespace = "Avalonia.Dialogs"}))
            );
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SystemControlFocusVisualMargin")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SystemControlFocusVisualPrimaryThickness")), ((global::System.Object)(new global::Avalonia.Thickness(2D, 2D, 2D, 2D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SystemControlFocusVisualSecondaryThickness")), ((global::System.Object)(new global::Avalonia.Thickness(1D, 1D, 1D, 1D))));
            // The three focus-visual thicknesses just above are stored directly through
            // IDictionary.Add, because a Thickness is a small value built on the spot and boxed
            // into object. Thickness arguments run left, top, right, bottom: a primary thickness
            // of 2 on every side adds 4 to both the width and the height of what it surrounds, and
            // the secondary 1 adds 2. IDictionary.Add throws ArgumentException if the key is
            // already present, so each key may appear only once in this dictionary.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.AdornerLayer))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_42), context));
            // The four CommandBar-related types each get their own Type key. Resolving the
            // CommandBar entry does not by itself build the button, toggle-button or separator
            // entries; each is created only when its own key is looked up.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.CommandBarButton))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_44), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.CommandBarToggleButton))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_46), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.CommandBarSeparator))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_48), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.CommandBar))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_50), context));
            // "DrawerPaneButtonIcon" is a plain string key placed among the Type-keyed entries.
            // The position of an entry in this sequence does not affect lookup results within one
            // dictionary.
            dictionary.AddDeferred(
            ((global::System.Object)("DrawerPaneButtonIcon")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_54), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("NavigationControlNavBarHeight")), ((global::System.Object)(48D)));
            // NavigationControlNavBarHeight just above is boxed as a double because of the D
            // suffix on 48D. A bare 48 would box an int instead; the D keeps the stored type
            // matching double-valued layout properties such as Height. The same reasoning applies
            // to every sized value in this method.
            dictionary.AddDeferred(
            ((global::System.Object)("NavigationControlNavBarBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_55), context));
            // DrawerPage's entry follows the two navigation-bar resources it is grouped with by
            // name. Lookups never depend on that grouping, because every key is independent.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.DrawerPage))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_56), context));
            // Two icon entries follow, for the menu and for the back action. Both are string-keyed
            // and deferred, so neither is built unless some lookup asks for that exact name.
            dictionary.AddDeferred(
            ((global::System.Object)("NavigationPageMenuIcon")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_58), context));
            dictionary.AddDeferred(
            ((global::System.Object)("NavigationPageBackIcon")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_59), context));
            // Background and foreground for the navigation bar are separate keys with separate
            // builders, Build_60 and Build_61. Overriding one leaves the other's value unchanged.
            dictionary.AddDeferred(
            ((global::System.Object)("NavigationBarBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_60), context));
            dictionary.AddDeferred(
            ((global::System.Object)("NavigationBarForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_61), context));
            // The NavigationPage Type entry comes after the string resources it sits beside by
            // name. Deferral means that order does not need to match the order in which things are
            // built: nothing here is created until its key is resolved.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.NavigationPage))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_62), context));
            // The tab-header entries that start here cover the unselected and selected states,
            // each in plain, pointer-over and pressed forms, plus one disabled background, for
            // seven backgrounds in all. Three foregrounds follow (unselected, selected and
            // disabled), so a foreground has no pointer-over or pressed form of its own.
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundUnselected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_64), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_65), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundUnselectedPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_66), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundSelectedPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_67), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundUnselectedPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_68), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundSelectedPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_69), context));
            // The disabled background has no selected or unselected split. One value serves a
            // disabled header whatever its selection state.
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_70), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderForegroundUnselected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_71), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderForegroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_72), context));
            // Right after this entry come eleven plain values for tab headers. The pipe is 2 thick
            // and 18 high, the minimum height is 48, the icon size 20, the font size 12 and the
            // spacing 4. The indicator and header corner radii, the indicator margin and the
            // header margin are all zero.
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemHeaderForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_73), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderPipeThickness")), ((global::System.Object)(2D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderVerticalPipeHeight")), ((global::System.Object)(18D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderIndicatorCornerRadius")), ((global::System.Object)(new global::Avalonia.CornerRadius(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderIndicatorMargin")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderMinHeight")), ((global::System.Object)(48D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderCornerRadius")), ((global::System.Object)(new global::Avalonia.CornerRadius(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderPadding")), ((global::System.Object)(new global::Avalonia.Thickness(8D, 4D, 8D, 4D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderMargin")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderIconSize")), ((global::System.Object)(20D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderFontSize")), ((global::System.Object)(12D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabItemHeaderSpacing")), ((global::System.Object)(4D)));
            // The header padding just above, Thickness(8,4,8,4), puts 8 on the left and right and
            // 4 on the top and bottom. A header therefore gains 16 in width and 8 in height around
            // its content, before the minimum height of 48 is applied. CornerRadius(0,0,0,0) means
            // square corners on all four sides (top-left, top-right, bottom-right, bottom-left).
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabStripBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_74), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabStripCornerRadius")), ((global::System.Object)(new global::Avalonia.CornerRadius(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabStripBorderThickness")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 0D))));
            // The strip's border thickness, stored just above, is zero on every side, so a border
            // drawn with this brush takes up no width and shows nothing unless the thickness
            // resource is also raised. The strip's margin and padding that follow are zero as
            // well.
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabStripBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_75), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabStripMargin")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 0D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabbedPageTabStripPadding")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 0D))));
            // String-keyed themes such as this one and the tab item theme below are not found by
            // the Type-based default lookup. They take effect only where markup or code refers to
            // these exact names.
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabControlTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_76), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TabbedPageTabItemTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_79), context));
            // The builder name differs in style from the numbered ones, but the factory does not
            // care about the name; only the function-pointer signature matters. The TabbedPage
            // Type key works the same way as the other Type entries.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TabbedPage))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.BuildTabbedPageTheme), context));
            // Converters are registered in the same deferred way as themes. No converter object
            // exists until something looks up "StringFormatConverter".
            dictionary.AddDeferred(
            ((global::System.Object)("StringFormatConverter")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.BuildStringFormatConverter), context));
            // ProgressBar's Type entry sits between two converter keys. A lookup for either
            // converter name never touches this entry, and the reverse holds too.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.ProgressBar))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_87), context));
            // Like StringFormatConverter above, this converter is stored under a string key, so it
            // is reached only by that exact name.
            dictionary.AddDeferred(
            ((global::System.Object)("BorderGapMaskConverter")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_89), context));
            // GroupBox is the last root entry before the theme-variant dictionaries. The root
            // entries added after those dictionaries land in the same root dictionary as
            // everything before this point.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.GroupBox))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_90), context));
            // ThemeDictionaries is read again for each of the three variants (lightThemes,
            // defaultThemes and darkThemes), always from the same root dictionary. Each variant
            // dictionary is attached through a fresh read of that property, and the three end up
            // keyed by ThemeVariant within it.
            global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider> lightThemes = dictionary.ThemeDictionaries;
            global::Avalonia.Styling.ThemeVariant lightVariant = global::Avalonia.Styling.ThemeVariant.Light;
            // A separate ResourceDictionary holds the Light values. Its keys live only here, so
            // the root dictionary's own entries do not contain them directly.
            global::Avalonia.Controls.ResourceDictionary lightResources = new global::Avalonia.Controls.ResourceDictionary();
            capacityTarget = (lightResources as global::Avalonia.Controls.ResourceDictionary);
            global::Avalonia.Controls.ResourceDictionary lightDictionary = (global::Avalonia.Controls.ResourceDictionary)(lightResources);
            if (capacityTarget != null)
            {
                // The reserve of 27 matches the 27 AddDeferred calls that follow for this variant.
                // That is 15 selection-indicator keys (Background, BorderBrush and Foreground,
                // each plain, PointerOver, Pressed, Selected and Disabled) plus 12
                // navigation-button keys (the same three names, each plain, PointerOver, Pressed
                // and Disabled). Adding a key to one variant without raising this number still
                // works; it only costs a possible resize.
                capacityTarget.EnsureCapacity(((int)(capacityTarget.Count + 27)));
            }
            ((global::Avalonia.Controls.IThemeVariantProvider)(lightDictionary)).Key = global::Avalonia.Styling.ThemeVariant.Light;
            // Before this line, the dictionary's Key is set to ThemeVariant.Light through
            // IThemeVariantProvider, matching the variant used as its slot in ThemeDictionaries.
            // The Light builders are Build_92 through Build_118, one per key in this order.
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_92), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_93), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_94), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_95), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_96), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_97), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_98), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_99), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_100), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_101), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_102), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_103), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_104), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_105), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_106), context));
            // The navigation-button keys that start here have no Selected form, unlike the
            // selection-indicator keys above. That is why this group holds four keys per name,
            // twelve in total, instead of five per name.
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_107), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_108), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_109), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_110), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_111), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_112), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_113), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_114), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_115), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_116), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_117), context));
            lightDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_118), context));
            ((global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider>)(lightThemes)).Add(((global::Avalonia.Styling.ThemeVariant)(lightVariant)), ((global::Avalonia.Controls.IThemeVariantProvider)(lightResources)));
            // The Default dictionary follows the same pattern as Light: it is created, given
            // capacity for 27 entries, keyed with ThemeVariant.Default, filled with the same 27
            // names and attached. In Avalonia, Default acts as the fallback variant for a key with
            // no entry under the active variant.
            global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider> defaultThemes = dictionary.ThemeDictionaries;
            global::Avalonia.Styling.ThemeVariant defaultVariant = global::Avalonia.Styling.ThemeVariant.Default;
            global::Avalonia.Controls.ResourceDictionary defaultResources = new global::Avalonia.Controls.ResourceDictionary();
            capacityTarget = (defaultResources as global::Avalonia.Controls.ResourceDictionary);
            // defaultResources, defaultDictionary and capacityTarget all refer to this one new
            // instance. As before, the as-cast cannot be null, so the capacity step always runs.
            global::Avalonia.Controls.ResourceDictionary defaultDictionary = (global::Avalonia.Controls.ResourceDictionary)(defaultResources);
            if (capacityTarget != null)
            {
                capacityTarget.EnsureCapacity(((int)(capacityTarget.Count + 27)));
            }
            ((global::Avalonia.Controls.IThemeVariantProvider)(defaultDictionary)).Key = global::Avalonia.Styling.ThemeVariant.Default;
            // The same key resolves to a different builder in each variant.
            // PipsPagerSelectionIndicatorBackground uses Build_92 under Light, Build_119 here
            // under Default and Build_146 under Dark. Each variant's numbers are offset by 27 from
            // the previous one (92 + 27 = 119, 119 + 27 = 146), a pattern that holds down to the
            // last key: 118, 145 and 172.
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_119), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_120), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_121), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_122), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_123), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_124), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_125), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_126), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_127), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_128), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_129), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_130), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_131), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_132), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_133), context));
            // The Default navigation-button group mirrors the Light one key for key. A key added
            // to only one variant would be found only when that variant, or the fallback path, is
            // active.
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_134), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_135), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_136), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_137), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_138), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_139), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_140), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_141), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_142), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_143), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_144), context));
            defaultDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_145), context));
            // This Add is called on the IDictionary directly, while the Light attachment casts
            // first; both reach the same ThemeDictionaries map. IDictionary.Add throws if the
            // ThemeVariant is already present, so each variant may be attached only once.
            defaultThemes.Add(((global::Avalonia.Styling.ThemeVariant)(defaultVariant)), ((global::Avalonia.Controls.IThemeVariantProvider)(defaultResources)));
            global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider> darkThemes = dictionary.ThemeDictionaries;
            global::Avalonia.Styling.ThemeVariant darkVariant = global::Avalonia.Styling.ThemeVariant.Dark;
            // The Dark dictionary repeats the pattern a third time, with builders Build_146
            // through Build_172.
            global::Avalonia.Controls.ResourceDictionary darkResources = new global::Avalonia.Controls.ResourceDictionary();
            capacityTarget = (darkResources as global::Avalonia.Controls.ResourceDictionary);
            global::Avalonia.Controls.ResourceDictionary darkDictionary = (global::Avalonia.Controls.ResourceDictionary)(darkResources);
            if (capacityTarget != null)
            {
                // Dark receives 27 entries, the same as the other two variants, so this reserve is
                // 27 as well.
                capacityTarget.EnsureCapacity(((int)(capacityTarget.Count + 27)));
            }
            ((global::Avalonia.Controls.IThemeVariantProvider)(darkDictionary)).Key = global::Avalonia.Styling.ThemeVariant.Dark;
            // The names here must match the Light and Default names character for character.
            // Variant lookup only switches between dictionaries; it does not translate one key
            // into another.
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_146), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_147), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_148), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_149), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_150), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_151), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_152), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_153), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_154), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorBorderBrushDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_155), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_156), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_157), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_158), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundSelected")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_159), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerSelectionIndicatorForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_160), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_161), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_162), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_163), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBackgroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_164), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrush")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_165), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_166), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_167), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonBorderBrushDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_168), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForeground")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_169), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundPointerOver")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_170), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundPressed")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_171), context));
            darkDictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonForegroundDisabled")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_172), context));
            // Once Dark is attached, all three variant dictionaries are in place. Every later
            // entry goes back into the root dictionary and is therefore the same whichever variant
            // is active.
            darkThemes.Add(((global::Avalonia.Styling.ThemeVariant)(darkVariant)), ((global::Avalonia.Controls.IThemeVariantProvider)(darkResources)));
            // The previous and next button data, in horizontal and vertical forms, are root
            // entries. Unlike the 27 variant keys above, one value serves Light, Default and Dark
            // alike.
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerPreviousPageButtonData")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_173), context));
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNextPageButtonData")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_174), context));
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerPreviousPageButtonVerticalData")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_175), context));
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNextPageButtonVerticalData")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_176), context));
            // Three string-keyed button themes follow: one general navigation button theme and one
            // each for previous and next. Each is a separate key with its own builder, so
            // resolving one does not create the others.
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNavigationButtonTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_177), context));
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerPreviousButtonTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_179), context));
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerNextButtonTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_180), context));
            dictionary.AddDeferred(
            ((global::System.Object)("PipsPagerItemTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_181), context));
            // PipsPager's Type-keyed entry comes after all of its string resources. Because
            // everything here is deferred, that order has no bearing on when any of them is
            // actually built.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.PipsPager))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_183), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SplitViewOpenPaneThemeLength")), ((global::System.Object)(320D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SplitViewCompactPaneThemeLength")), ((global::System.Object)(48D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SplitViewPaneAnimationOpenDuration")), ((global::System.Object)(new global::System.TimeSpan(2000000))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SplitViewPaneAnimationCloseDuration")), ((global::System.Object)(new global::System.TimeSpan(1000000))));
            // The durations just above are TimeSpan ticks of 100 nanoseconds each: 2,000,000 ticks
            // is 0.2 s to open the pane and 1,000,000 ticks is 0.1 s to close it. The open pane
            // length is 320 and the compact length is 48, a difference of 272. The easing itself
            // is deferred, unlike these plain values.
            dictionary.AddDeferred(
            ((global::System.Object)("SplitViewPaneAnimationEasing")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_186), context));
            // The SplitView Type entry follows its plain lengths, durations and easing, all of
            // which sit in this same root dictionary.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.SplitView))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_187), context));
            // The scroll viewer theme for the table view is string-keyed, so it reaches a scroll
            // viewer only where it is referenced by this name.
            dictionary.AddDeferred(
            ((global::System.Object)("TableViewScrollViewerTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_192), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TableView))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_194), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TableViewCellPadding")), ((global::System.Object)(new global::Avalonia.Thickness(6D, 0D, 6D, 0D))));
            // TableViewCellPadding, stored just above as Thickness(6,0,6,0), adds 12 to a cell's
            // width and nothing to its height.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TableViewCell))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_196), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TableViewColumnResizerWidth")), ((global::System.Object)(12D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TableViewColumnResizerMargin")), ((global::System.Object)(new global::Avalonia.Thickness(0D, -9D, -6D, -12D))));
            // The resizer width just above is 12, and its margin Thickness(0,-9,-6,-12) has a
            // right side of -6, so the resizer extends 6 past the right edge of its slot, which is
            // half its own width. The top and bottom margins of -9 and -12 let it extend 21 beyond
            // that slot vertically. These magnitudes equal the top and bottom of
            // TableViewRowPadding, 9 and 12, which is stored a little further down.
            dictionary.AddDeferred(
            ((global::System.Object)("TableViewColumnHeaderResizerTemplate")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_197), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TableViewColumnHeader))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_199), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TableViewRowPadding")), ((global::System.Object)(new global::Avalonia.Thickness(6D, 9D, 6D, 12D))));
            // TableViewRowPadding, stored just above as Thickness(6,9,6,12), adds 12 to a row's
            // width and 21 to its height (9 at the top plus 12 at the bottom).
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TableViewRow))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_201), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabStripItemMinHeight")), ((global::System.Object)(48D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TabStripItemPipeThickness")), ((global::System.Object)(2D)));
            // TabStripItem's minimum height of 48 and pipe thickness of 2 are stored just above.
            // They match the TabbedPage header's minimum height and pipe thickness, but they are
            // separate keys, so changing one pair leaves the other unchanged.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.TabStripItem))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_203), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("CaptionButtonWidth")), ((global::System.Object)(45D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("CaptionButtonHeight")), ((global::System.Object)(30D)));
            // The caption button size stored just above is 45 wide and 30 high; both are doubles
            // because of the D suffix.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentDrawnCaptionButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_205), context));
            // The Chrome namespace type for drawn window decorations gets a Type-keyed entry of
            // its own, built by Build_207 on first lookup.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Chrome.WindowDrawnDecorations))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_207), context));
            // Four string-keyed entries follow for the date and time picker item and its plain, up
            // and down buttons. Each is built independently when its own name is looked up.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentDateTimePickerItem")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_209), context));
            dictionary.AddDeferred(
            ((global::System.Object)("FluentDateTimePickerButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_210), context));
            dictionary.AddDeferred(
            ((global::System.Object)("FluentDateTimePickerUpButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_212), context));
            dictionary.AddDeferred(
            ((global::System.Object)("FluentDateTimePickerDownButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_214), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerFlyoutPresenterHighlightHeight")), ((global::System.Object)(40D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerFlyoutPresenterItemHeight")), ((global::System.Object)(40D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerFlyoutPresenterAcceptDismissHostGridHeight")), ((global::System.Object)(41D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerThemeMinWidth")), ((global::System.Object)(296D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerThemeMaxWidth")), ((global::System.Object)(456D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerFlyoutPresenterItemPadding")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 3D, 0D, 6D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerFlyoutPresenterMonthPadding")), ((global::System.Object)(new global::Avalonia.Thickness(9D, 3D, 0D, 6D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerHostPadding")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 3D, 0D, 6D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerHostMonthPadding")), ((global::System.Object)(new global::Avalonia.Thickness(9D, 3D, 0D, 6D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("DatePickerSpacerThemeWidth")), ((global::System.Object)(1D)));
            // The date picker values stored just above give item height 40, highlight height 40
            // and accept/dismiss grid height 41, with widths between 296 and 456. The month
            // padding (9,3,0,6) differs from the item padding (0,3,0,6) only by 9 on the left, and
            // the spacer width is 1.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentDatePickerFlyoutButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_216), context));
            // DatePicker and its presenter have two separate Type keys, so each is resolved on its
            // own.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.DatePicker))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_218), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.DatePickerPresenter))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_220), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerFlyoutPresenterItemHeight")), ((global::System.Object)(40D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerSpacerThemeWidth")), ((global::System.Object)(1D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerBorderThemeThickness")), ((global::System.Object)(new global::Avalonia.Thickness(1D, 1D, 1D, 1D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerFlyoutPresenterHighlightHeight")), ((global::System.Object)(40D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerFlyoutPresenterAcceptDismissHostGridHeight")), ((global::System.Object)(41D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerThemeMinWidth")), ((global::System.Object)(242D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerThemeMaxWidth")), ((global::System.Object)(456D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerFlyoutPresenterItemPadding")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 3D, 0D, 6D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TimePickerHostPadding")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 3D, 0D, 6D))));
            // The time picker values stored just above largely repeat the date picker's, with a
            // minimum width of 242 instead of 296 and the same maximum of 456. The border
            // thickness of 1 on every side adds 2 to both width and height.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentTimePickerFlyoutButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_222), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TimePicker))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_224), context));
            // TimePickerPresenter has its own Type key, separate from TimePicker's.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.TimePickerPresenter))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_226), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderTopHeaderMargin")), ((global::System.Object)(new global::Avalonia.Thickness(0D, 0D, 0D, 4D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderPreContentMargin")), ((global::System.Object)(new global::Avalonia.Controls.GridLength(15D, global::Avalonia.Controls.GridUnitType.Pixel))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderPostContentMargin")), ((global::System.Object)(new global::Avalonia.Controls.GridLength(15D, global::Avalonia.Controls.GridUnitType.Pixel))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderHorizontalHeight")), ((global::System.Object)(32D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderVerticalWidth")), ((global::System.Object)(32D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderThumbCornerRadius")), ((global::System.Object)(new global::Avalonia.CornerRadius(10D, 10D, 10D, 10D))));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderHorizontalThumbWidth")), ((global::System.Object)(20D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderHorizontalThumbHeight")), ((global::System.Object)(20D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderVerticalThumbWidth")), ((global::System.Object)(20D)));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("SliderVerticalThumbHeight")), ((global::System.Object)(20D)));
            // The slider values stored just above use GridLength(15, Pixel), a fixed 15-pixel
            // track rather than an auto or star size. The thumb is 20 by 20 with a corner radius
            // of 10 on every corner, which is half its side, so it draws as a circle. A horizontal
            // slider is 32 high and a vertical one is 32 wide.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentSliderHorizontalRepeatButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_228), context));
            dictionary.AddDeferred(
            ((global::System.Object)("FluentSliderVerticalRepeatButton")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_230), context));
            // The thumb theme is string-keyed, so it applies only where it is referenced by this
            // name, separately from the Slider Type entry that follows.
            dictionary.AddDeferred(
            ((global::System.Object)("FluentSliderThumbTheme")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_232), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Slider))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_234), context));
            // The context flyout for selectable text is a resource in its own right. Deferral
            // means the flyout object is built only when something looks up this name.
            dictionary.AddDeferred(
            ((global::System.Object)("SelectableTextBlockContextFlyout")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_237), context));
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.SelectableTextBlock))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_238), context));
            ((global::System.Collections.Generic.IDictionary<global::System.Object, global::System.Object>)(dictionary)).Add(((global::System.Object)("TextSelectHandleSize")), ((global::System.Object)(32D)));
            // TextSelectHandleSize, stored just above, is the double 32. The handle drawings and
            // paths that follow are deferred, because they are built by their own builders rather
            // than stored as plain values.
            dictionary.AddDeferred(
            ((global::System.Object)("TextSelectionHandleDrawing")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_239), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TextCaretHandleDrawing")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_240), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TextSelectionHandlePath")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_241), context));
            dictionary.AddDeferred(
            ((global::System.Object)("TextCaretHandlePath")), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_242), context));
            // The last entry added to the root dictionary. Any new entry has to be added before
            // the PopParent that follows, because after that point the dictionary is attached and
            // the parent stack has been unwound.
            dictionary.AddDeferred(
            ((global::System.Type)(typeof(global::Avalonia.Controls.Primitives.TextSelectionHandle))), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::System.Object>((nint)(delegate*<global::System.IServiceProvider, global::System.Object>)(&CheckBoxStyles.ThemeBuilders.Build_243), context));
            // Pops the dictionary pushed second. The stack is last in, first out, so this must
            // come before the pop that removes the styles object.
            context.PopParent();
            // The dictionary is filled and attached only now, and it replaces whatever Resources
            // the styles object held before Populate was called. The cast to IResourceDictionary
            // matches the property's type.
            resourceOwner.Resources = ((global::Avalonia.Controls.IResourceDictionary)(resources));
            // Pops the styles object pushed first, returning the parent stack to the depth it had
            // before Populate pushed anything.
            context.PopParent();
            global::Avalonia.StyledElement styledRoot;
            // The name scope is attached only when the root is a StyledElement. For any other root
            // object this step is skipped, and Populate goes straight on to completing the scope.
            if ((styledRoot = ((object)(root) as global::Avalonia.StyledElement)) != null)
            {
                // Attaches the context's name scope to the root so that names registered in that
                // scope belong to it.
                global::Avalonia.Controls.NameScope.SetNameScope(styledRoot, context.AvaloniaNameScope);
            }
            // Runs whether or not the root received the name scope, and marks the context's name
            // scope complete as the last step of Populate.
            context.AvaloniaNameScope.Complete();
        }
    }
}
#pragma warning restore 1591
