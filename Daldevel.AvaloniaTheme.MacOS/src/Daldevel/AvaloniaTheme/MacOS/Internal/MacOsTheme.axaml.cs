/*
 * Builds the resource values this theme loads from XAML: solid brushes from named palette colours,
 * two path geometries, lookups of existing resources, and control themes for TextBlock and
 * TextBox. Every builder takes the service provider of the XAML being loaded and returns a plain
 * object, and lookups and theme inheritance resolve through that provider. Several builders have
 * identical bodies and differ only in name, so each resource entry has its own builder. The
 * TextBox theme depends on a TextBox control theme and a "TooltipDataValidationErrors" resource
 * already being reachable from that provider.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    partial class MacOsTheme : Styles
    {
        /// <summary>
        /// Each builder produces one resource value from the service provider of the XAML loading
        /// it; the key strings must match resources defined in the theme or its merged
        /// dictionaries.
        /// </summary>
        private static partial class XamlResourceBuilders
        {
            /// <summary>
            /// Each colour-brush builder passes a single palette key to CreateDynamicColorBrush and
            /// returns its result. Builders that share a key differ only in name; SystemAccentColor
            /// has four of them. Changing the key in one builder leaves the others unchanged.
            /// </summary>
            public static object BuildChromeMediumLowColorBrush3(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemChromeMediumLowColor");
            }

            public static object BuildChromeMediumColorBrush2(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemChromeMediumColor");
            }

            public static object BuildListMediumColorBrush3(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemListMediumColor");
            }

            public static object BuildBaseHighColorBrush2(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemBaseHighColor");
            }

            public static object BuildListLowColorBrush2(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemListLowColor");
            }

            /// <summary>
            /// This uses the same SystemListLowColor key as BuildListLowColorBrush2 but is a
            /// separate entry point.
            /// </summary>
            public static object BuildListLowColorBrushVariant(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemListLowColor");
            }

            public static object BuildErrorTextColorBrush2(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemErrorTextColor");
            }

            public static object BuildAccentColorBrush2(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemAccentColor");
            }

            public static object BuildAccentColorBrushSecond(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemAccentColor");
            }

            public static object BuildAccentColorBrushThird(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemAccentColor");
            }

            public static object BuildAccentColorBrushFourth(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemAccentColor");
            }

            public static object BuildBaseHighColorBrushSecond(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemBaseHighColor");
            }

            public static object BuildAltMediumColorBrush(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemAltMediumColor");
            }

            public static object BuildErrorTextColorBrushSecond(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemErrorTextColor");
            }

            public static object BuildBaseMediumLowColorBrush2(IServiceProvider serviceProvider)
            {
                // The result is typed as SolidColorBrush here rather than returned directly,
                // because Opacity has to be set before the brush is returned.
                SolidColorBrush brush = CreateDynamicColorBrush(serviceProvider, "SystemBaseMediumLowColor");
                // Only this brush gets an opacity; 0.4 scales the bound colour's alpha, so a fully
                // opaque palette colour draws at 40% here.
                brush.Opacity = 0.4;
                return brush;
            }

            public static object BuildChromeMediumLowColorBrushSecond(IServiceProvider serviceProvider)
            {
                return CreateDynamicColorBrush(serviceProvider, "SystemChromeMediumLowColor");
            }

            /// <summary>
            /// StreamGeometry.Parse builds a new geometry from the path text on each call. A
            /// malformed path string would fail only when this builder runs, not at compile time.
            /// </summary>
            public static object BuildCloseIconGeometry2(IServiceProvider serviceProvider)
            {
                // Path coordinates are on a large grid; the shape is expected to be scaled to size
                // where it is drawn.
                return StreamGeometry.Parse("M515 93l930 931l-930 931l90 90l1022 -1021l-1022 -1021z");
            }

            /// <summary>
            /// The outer tip is at y 1581 and the inner notch at y 1401, so the chevron's stroke is
            /// 180 units thick vertically at its centre.
            /// </summary>
            public static object BuildChevronDownGeometry2(IServiceProvider serviceProvider)
            {
                // The chevron spans x 19 to 2029, centred on 1024, so it sits mid-box when
                // stretched.
                return StreamGeometry.Parse("M109 486 19 576 1024 1581 2029 576 1939 486 1024 1401z");
            }

            public static object GetTransparentBrushResource(IServiceProvider serviceProvider)
            {
                // A static lookup resolves once at load and does not follow later changes to the
                // resource.
                return new StaticResourceExtension("SystemControlTransparentBrush").ProvideValue(serviceProvider);
            }

            /// <summary>
            /// The low and medium opacity values are read once through static lookups. Edits to
            /// those resources after load are not seen by users of these entries.
            /// </summary>
            public static object GetListAccentLowOpacityResource(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("ListAccentLowOpacity").ProvideValue(serviceProvider);
            }

            public static object GetListAccentMediumOpacityResource(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("ListAccentMediumOpacity").ProvideValue(serviceProvider);
            }

            /// <summary>
            /// This repeats the ListAccentLowOpacity lookup from GetListAccentLowOpacityResource
            /// under a second name.
            /// </summary>
            public static object GetListAccentLowOpacityResourceSecond(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("ListAccentLowOpacity").ProvideValue(serviceProvider);
            }

            /// <summary>
            /// This repeats the ListAccentMediumOpacity lookup under a second name.
            /// </summary>
            public static object GetListAccentMediumOpacityResourceSecond(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("ListAccentMediumOpacity").ProvideValue(serviceProvider);
            }

            /// <summary>
            /// This is the second of four identical SystemControlTransparentBrush lookups. Each
            /// resolves separately against the provider it is given.
            /// </summary>
            public static object GetTransparentBrushResourceSecond(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("SystemControlTransparentBrush").ProvideValue(serviceProvider);
            }

            public static object GetTransparentBrushResourceThird(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("SystemControlTransparentBrush").ProvideValue(serviceProvider);
            }

            public static object GetTransparentBrushResourceFourth(IServiceProvider serviceProvider)
            {
                return new StaticResourceExtension("SystemControlTransparentBrush").ProvideValue(serviceProvider);
            }

            public static object BuildTextBlockTheme(IServiceProvider serviceProvider)
            {
                // This theme has no BasedOn, so a TextBlock using it gets only these two setters.
                var theme = new ControlTheme(typeof(TextBlock));
                // 12 units on left and right and none above or below, so labels pad sideways only.
                theme.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(12, 0, 12, 0)));
                // Centring vertically keeps a label level with taller neighbours in a row instead
                // of sitting at the top.
                theme.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
                // A new ControlTheme is built on every call, so the theme objects are not shared.
                return theme;
            }

            /// <summary>
            /// This extends whatever TextBox control theme is in scope instead of replacing it.
            /// Only alignment, background and the validation-error look change.
            /// </summary>
            public static object BuildTextBoxTheme(IServiceProvider serviceProvider)
            {
                // The lookup key is the TextBox type, so it finds the default control theme
                // registered for TextBox. A found resource that is not a ControlTheme makes this
                // cast throw InvalidCastException. A null result leaves BasedOn null.
                var theme = new ControlTheme(typeof(TextBox))
                {
                    BasedOn = (ControlTheme)new StaticResourceExtension(typeof(TextBox)).ProvideValue(serviceProvider)
                };
                // Setters on this theme take precedence over the same properties in the BasedOn
                // theme, so Stretch replaces any alignment set there.
                theme.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch));
                // The background is a dynamic lookup rather than a static one, so it picks up
                // later changes to ControlBackgroundHighBrush, such as a swap of the resource when
                // the variant changes.
                theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty,
                    new DynamicResourceExtension("ControlBackgroundHighBrush").ProvideValue(serviceProvider)));

                // Nesting().Template() reaches only the DataValidationErrors inside this TextBox's
                // template, so errors elsewhere keep their own theme.
                var validationErrorsStyle = new Style(x => x.Nesting().Template().OfType<DataValidationErrors>());
                // Swapping the theme shows validation errors through the
                // "TooltipDataValidationErrors" look.
                validationErrorsStyle.Setters.Add(new Setter(StyledElement.ThemeProperty,
                    new StaticResourceExtension("TooltipDataValidationErrors").ProvideValue(serviceProvider)));
                // The nested style is added as a child of this theme, so it applies only while a
                // TextBox uses this theme.
                theme.Children.Add(validationErrorsStyle);

                // The returned theme carries the two setters and one child style. Its base theme
                // is resolved once, when this builder runs.
                return theme;
            }

        }
    }
}
