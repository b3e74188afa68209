/*
 * Fills the theme's resources when it is constructed. These are light and dark dictionaries of
 * brushes and tints, variant-independent values, converters and helper control themes, and control
 * themes keyed by control type. One Context, with the theme pushed as parent and set as
 * intermediate root, is shared by the TextBox theme builder and the deferred ColorView and
 * ColorPicker templates, so their resource lookups run through this theme. The Cupertino date and
 * time pickers get deferred themes that locate Fluent's base-control theme only when they are
 * first looked up.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Cupertino.Controls;

namespace Cupertino.Themes;

/// <summary>
/// The Cupertino look on top of Fluent: the resources below, and the control themes the theme
/// builds (TextBox with its search/glass/plain classes, ColorView, ColorPicker, the Cupertino
/// controls), registered under their control types so an app that adds the theme gets them.
/// </summary>
public partial class CupertinoTheme
{
    /// <summary>
    /// unsafe is needed to take the address of the static template builders as function pointers
    /// below.
    /// </summary>
    public unsafe CupertinoTheme()
    {
        AddResources(Resources);
        // The root provider is created without a parent, so the context's name scope and parent
        // stack start from it.
        var context = TemplateBuilders.CreateContext(XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null));
        // Pushing the theme makes it both target object and outermost parent, so lookups from the
        // built themes and templates search this theme's resources.
        context.PushParent(this);
        context.IntermediateRoot = this;
        // The same builder output is also reachable under a string key, alongside the type-keyed
        // TextBox theme.
        Resources["CupertinoTextBox"] = TextBoxThemeBuilder.BuildTextBoxTheme(context);
        Resources[typeof(TextBox)] = BuildTextBoxTheme();
        Resources[typeof(MaskedTextBox)] = BuildMaskedTextBoxTheme();
        // The template content is deferred: the factory keeps the builder's address and the shared
        // context, and the builder runs when a ColorView applies its template, not here.
        Resources[typeof(ColorView)] = new ControlTheme(typeof(ColorView))
        {
            Setters = { new Setter(TemplatedControl.TemplateProperty, new ControlTemplate { TargetType = typeof(ColorView),
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&TemplateBuilders.BuildColorViewTemplate, context) }) }
        };
        // The picker's theme sets its palette as well as its template, and its template is
        // deferred in the same way as ColorView's.
        Resources[typeof(ColorPicker)] = new ControlTheme(typeof(ColorPicker))
        {
            Setters = { new Setter(ColorView.PaletteProperty, new FlatHalfColorPalette()), new Setter(TemplatedControl.TemplateProperty, new ControlTemplate { TargetType = typeof(ColorPicker),
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&TemplateBuilders.BuildColorPickerTemplate, context) }) }
        };
        Resources[typeof(CupertinoNavigationPage)] = CupertinoNavigationPage.CreateTheme();
        Resources[typeof(CupertinoSearchView)] = CupertinoSearchView.CreateTheme();
        // BasedOnFluent is deferred content, so the resource dictionary builds this theme on first
        // lookup, when Fluent's DatePicker theme can be found.
        Resources[typeof(CupertinoDatePicker)] = new BasedOnFluent(typeof(CupertinoDatePicker), typeof(DatePicker));
        Resources[typeof(CupertinoTimePicker)] = new BasedOnFluent(typeof(CupertinoTimePicker), typeof(TimePicker));
    }

    /// <summary>
    /// Adds the theme's resources to the given dictionary: variant brushes and tints split into
    /// light and dark theme dictionaries, then the keys that are the same in both variants.
    /// </summary>
    private static void AddResources(IResourceDictionary resources)
    {
        // Brushes and tints read through dynamic lookups, so each follows the light/dark variant.
        (string Key, uint Light, uint Dark)[] variantBrushes =
        [
            ("CupertinoAccentBrush", 0xFF007AFF, 0xFF0A84FF),
            ("CupertinoTabAccentBrush", 0xFF007AFF, 0xFF0A84FF),
            ("CupertinoSearchCaretBrush", 0xFF007AFF, 0xFF0A84FF),
            ("CupertinoDangerBrush", 0xFFFF3B30, 0xFFFF453A),
            ("CupertinoLabelBrush", 0xFF000000, 0xFFFFFFFF),
            ("CupertinoSecondaryLabelBrush", 0x993C3C43, 0x99EBEBF5),
            ("CupertinoSearchPlaceholderBrush", 0x993C3C43, 0x99EBEBF5),
            ("CupertinoTertiaryLabelBrush", 0x4C3C3C43, 0x4CEBEBF5),
            ("CupertinoPlaceholderBrush", 0x4C3C3C43, 0x4CEBEBF5),
            ("CupertinoGroupedBackgroundBrush", 0xFFF2F2F7, 0xFF000000),
            ("CupertinoCardBrush", 0xFFFFFFFF, 0xFF1C1C1E),
            ("CupertinoMenuPanelBrush", 0xFFFFFFFF, 0xFF2C2C2E),
            ("CupertinoReadOnlyFieldBrush", 0xFFF2F2F7, 0xFF2C2C2E),
            ("CupertinoFieldBorderBrush", 0xFFC6C6C8, 0xFF38383A),
            ("CupertinoFieldBorderPointerOverBrush", 0xFFA8A8AD, 0xFF545458),
            ("CupertinoSeparatorBrush", 0x493C3C43, 0x99545458),
            ("CupertinoSelectionBrush", 0x33007AFF, 0x4D0A84FF),
            ("CupertinoSearchFieldBrush", 0x1F767680, 0x3D767680),
            ("CupertinoSearchClearBrush", 0xFFA3A3A8, 0xFF8E8E93),
            ("CupertinoSegmentTrackBrush", 0xFFEEEEEF, 0xFF1C1C1F),
        ];
        (string Key, uint Light, uint Dark)[] variantTints =
        [
            ("CupertinoGlassButtonTint", 0xB3FFFFFF, 0x4D3A3A3C),
            ("CupertinoTabBarTint", 0xCCF9F9F9, 0xCC1E1E1E),
        ];
        // Each key goes into both dictionaries, so a dynamic lookup finds a value whichever
        // variant is active.
        var light = new ResourceDictionary();
        var dark = new ResourceDictionary();
        foreach (var (key, lightColour, darkColour) in variantBrushes)
        {
            // Each uint is an ARGB value, alpha in the top byte, turned into an immutable solid
            // brush.
            light[key] = new ImmutableSolidColorBrush(lightColour);
            dark[key] = new ImmutableSolidColorBrush(darkColour);
        }
        foreach (var (key, lightColour, darkColour) in variantTints)
        {
            // Tints are stored as Color values, not brushes.
            light[key] = Color.FromUInt32(lightColour);
            dark[key] = Color.FromUInt32(darkColour);
        }
        // Assigning the dictionaries replaces any that were already registered for these variants.
        resources.ThemeDictionaries[ThemeVariant.Light] = light;
        resources.ThemeDictionaries[ThemeVariant.Dark] = dark;

        // Values read once (static lookups) are the same in both variants.
        resources["CupertinoFontSize17"] = 17d;
        // Keys from here on sit outside the theme dictionaries, so the same value serves both
        // variants.
        resources["CupertinoColourSwatchSize"] = 30d;
        resources["CupertinoSearchGeometry"] = Geometry.Parse("M7,1 A6,6 0 1 1 6.99,1 Z M11.5,11.5 L16,16");
        resources["CupertinoChevronRightGeometry"] = Geometry.Parse("M1,1 L6,6.5 L1,12");
        // Creates a new brush per conversion: a Color becomes a solid brush of that colour, and
        // any other value, null included, gives null.
        resources["CupertinoColorToBrush"] = new FuncValueConverter<object?, IBrush?>(value => value is Color colour ? new ImmutableSolidColorBrush(colour) : null);
        resources["CupertinoIgnoreNull"] = new IgnoreNullConverter();
        resources["CupertinoCheckeredBrush"] = CreateCheckeredBrush();
        resources["CupertinoTextBoxClearButton"] = CreateClearButtonTheme();
        resources["CupertinoPaletteItem"] = CreatePaletteItemTheme();
        resources["CupertinoColorFlyoutPresenter"] = CreateFlyoutPresenterTheme();
    }

    /// <summary>Passes values through, but never writes a null back (a cleared list selection keeps the colour).</summary>
    private sealed class IgnoreNullConverter : IValueConverter
    {
        /// <summary>
        /// Values pass through unchanged toward the target.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value;
        /// <summary>
        /// When a list clears its selection and sends null back, DoNothing leaves the source's
        /// colour untouched.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value ?? BindingOperations.DoNothing;
    }

    /// <summary>A Cupertino subclass keeps Fluent's template: its theme is based on the Fluent theme of the base control, found when first used.</summary>
    private sealed class BasedOnFluent(Type target, Type baseControl) : IDeferredContent
    {
        /// <summary>
        /// If there is no current application or no theme under the base control's key, BasedOn
        /// stays null and the theme has neither base nor setters.
        /// </summary>
        public object Build(IServiceProvider? serviceProvider) => new ControlTheme(target)
        {
            BasedOn = Application.Current?.TryFindResource(baseControl, out var theme) == true ? theme as ControlTheme : null
        };
    }

    /// <summary>
    /// Draws one 8 by 8 tile: white underneath, with two 4 by 4 squares of the second colour on
    /// opposite corners.
    /// </summary>
    private static IBrush CreateCheckeredBrush()
    {
        var squares = new GeometryGroup { Children = { new RectangleGeometry(new Rect(0, 0, 4, 4)), new RectangleGeometry(new Rect(4, 4, 4, 4)) } };
        return new DrawingBrush(new DrawingGroup
        {
            Children =
            {
                new GeometryDrawing { Brush = Brushes.White, Geometry = new RectangleGeometry(new Rect(0, 0, 8, 8)) },
                new GeometryDrawing { Brush = new ImmutableSolidColorBrush(0xFFD1D1D6), Geometry = squares },
            }
        })
        {
            // The absolute 8 by 8 destination makes the tile repeat every 8 units whatever size
            // the brush fills.
            TileMode = TileMode.Tile,
            DestinationRect = new RelativeRect(0, 0, 8, 8, RelativeUnit.Absolute),
        };
    }

    /// <summary>
    /// The clear button is 24 by 24 and transparent. Its template draws a 16-unit disc with a 6 by
    /// 6 cross on top, and each shape follows its brush key through a resource observable, so
    /// variant changes update it.
    /// </summary>
    private static ControlTheme CreateClearButtonTheme() => new(typeof(Button))
    {
        Setters =
        {
            new Setter(Button.BackgroundProperty, Brushes.Transparent),
            new Setter(Layoutable.WidthProperty, 24d),
            new Setter(Layoutable.HeightProperty, 24d),
            new Setter(Button.TemplateProperty, new FuncControlTemplate<Button>((button, scope) =>
            {
                var disc = new Ellipse { Name = "ClearDisc", Width = 16, Height = 16 };
                disc.Bind(Shape.FillProperty, disc.GetResourceObservable("CupertinoSearchClearBrush"));
                var cross = new Path { Data = Geometry.Parse("M0,0 L6,6 M6,0 L0,6"), StrokeThickness = 1.5, Width = 6, Height = 6 };
                cross.Bind(Shape.StrokeProperty, cross.GetResourceObservable("CupertinoCardBrush"));
                // The transparent background makes the whole panel hit-testable, not only the
                // disc.
                return new Panel { Background = Brushes.Transparent, Children = { disc, cross } }.RegisterIn(scope, "ClearPanel");
            })),
        }
    };

    /// <summary>
    /// Palette items get 3 units of padding around a ring 2 units thick. The ring's brush comes
    /// from the item's BorderBrush, which the :selected style sets to the accent brush.
    /// </summary>
    private static ControlTheme CreatePaletteItemTheme() => new(typeof(ListBoxItem))
    {
        Setters =
        {
            new Setter(ListBoxItem.PaddingProperty, new Thickness(3)),
            new Setter(ListBoxItem.TemplateProperty, new FuncControlTemplate<ListBoxItem>((item, scope) =>
            {
                var presenter = new Avalonia.Controls.Presenters.ContentPresenter { Name = "PART_ContentPresenter" };
                presenter.Bind(Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
                presenter.Bind(Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
                var ring = new Border { BorderThickness = new Thickness(2), CornerRadius = new CornerRadius(8), Child = presenter };
                ring.Bind(Border.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                ring.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                // Only the ring is registered in the template's name scope.
                return ring.RegisterIn(scope, "SelectionRing");
            })),
        },
        Children =
        {
            new Style(x => x.Nesting().Class(":selected"))
            {
                // A dynamic lookup, so the selection ring follows the accent colour of the current
                // variant.
                Setters = { new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("CupertinoAccentBrush")) }
            }
        }
    };

    /// <summary>
    /// The colour flyout becomes a rounded panel with the menu panel background, radius 14 and no
    /// padding.
    /// </summary>
    private static ControlTheme CreateFlyoutPresenterTheme() => new(typeof(FlyoutPresenter))
    {
        Setters =
        {
            new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("CupertinoMenuPanelBrush")),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(14)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
            new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<FlyoutPresenter>((presenter, scope) =>
            {
                var content = new Avalonia.Controls.Presenters.ContentPresenter { Name = "PART_ContentPresenter" };
                content.Bind(Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
                content.Bind(Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
                // The 12-unit margin leaves room inside the presenter for the shadow, which is
                // offset 6 down and blurred 18. ClipToBounds clips the content to the panel's
                // rounded corners.
                var panel = new Border { Margin = new Thickness(12), ClipToBounds = true, BoxShadow = BoxShadows.Parse("0 6 18 0 #24000000"), Child = content };
                panel.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                panel.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
                // The content presenter is registered under its part name, while the surrounding
                // panel is not registered.
                scope.Register("PART_ContentPresenter", content);
                return panel;
            })),
        }
    };
}
