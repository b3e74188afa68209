/*
 * Builds in code the objects a theme resource dictionary would otherwise declare in markup: a
 * tree-view item control template, a set of vector icon geometries parsed from path-markup
 * strings, and solid color brushes whose colors come from named color resources. Every builder
 * takes the IServiceProvider of the resource-loading context, which is used to resolve static and
 * dynamic resources and, for the template, the name scope its parts register in. The shared
 * SetOrBind helper handles a resolved resource that may come back either as a plain value or as a
 * binding. Within the template, each element is opened with BeginInit and closed with EndInit
 * after its children, so initialization finishes from the innermost part outward.
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Dialogs;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Media.Transformation;
using Avalonia.Platform;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    private partial class XamlResourceBuilders
    {
        /// <summary>
        /// Builds the visual tree for one tree-view item: a vertical StackPanel holding a header
        /// row (expand chevron plus header content) above an ItemsPresenter for the child items.
        /// Each PART_ element is registered in the provider's name scope so the templated control
        /// can find it by name. The bindings follow the templated parent's properties, so changing
        /// the item's header, padding, brushes or expansion state updates the tree without
        /// rebuilding it.
        /// </summary>
        public static object BuildTreeViewItemTemplate(IServiceProvider provider)
        {
            // The name scope comes from the loading context; the cast has no null check, so a
            // provider without an INameScope service fails at the first Register call.
            var nameScope = (INameScope)provider.GetService(typeof(INameScope));

            var root = new StackPanel();
            // BeginInit defers initialization until the matching EndInit at the end of the method,
            // after all children are attached.
            root.BeginInit();

            var layoutRoot = new Border();
            layoutRoot.BeginInit();
            root.Children.Add(layoutRoot);
            layoutRoot.Name = "PART_LayoutRoot";
            nameScope.Register("PART_LayoutRoot", layoutRoot);
            layoutRoot.Classes.Add("TreeViewItemLayoutRoot");
            // The border takes the item's background, border and corner settings, so styling the
            // TreeViewItem restyles this row.
            layoutRoot.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
            layoutRoot.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
            layoutRoot.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
            layoutRoot.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
            layoutRoot.Bind(Layoutable.MinHeightProperty, new TemplateBinding(Layoutable.MinHeightProperty).ProvideValue());
            // Marks this border as the element that shows template focus for the item.
            layoutRoot.SetValue(TemplatedControl.IsTemplateFocusTargetProperty, true, BindingPriority.Template);

            var header = new Grid();
            header.BeginInit();
            layoutRoot.Child = header;
            header.Name = "PART_Header";
            nameScope.Register("PART_Header", header);
            // Column 0 sizes to the chevron and column 1 takes the rest for the header content,
            // which is placed there further down.
            header.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star))
            };
            // The converter is resolved once, when the template is built; it is cast to
            // IValueConverter without a check, so a resource of any other type throws here.
            var leftMarginConverter = new StaticResourceExtension("TreeViewItemLeftMarginConverter").ProvideValue(provider);
            // The header's left margin is computed from the item's Level, which gives nested items
            // their indentation. The binding is one-way, so the margin follows Level but never
            // writes back to it.
            header.Bind(Layoutable.MarginProperty, new TemplateBinding(TreeViewItem.LevelProperty)
            {
                Mode = BindingMode.OneWay,
                Converter = (IValueConverter)leftMarginConverter
            }.ProvideValue());

            var chevronContainer = new Panel();
            chevronContainer.BeginInit();
            header.Children.Add(chevronContainer);
            chevronContainer.Name = "PART_ExpandCollapseChevronContainer";
            nameScope.Register("PART_ExpandCollapseChevronContainer", chevronContainer);
            // The resource may resolve to a binding or a plain Thickness; SetOrBind covers both
            // cases.
            SetOrBind(chevronContainer, Layoutable.MarginProperty, new StaticResourceExtension("TreeViewItemChevronMargin").ProvideValue(provider), BindingPriority.Template);

            var chevron = new ToggleButton();
            chevron.BeginInit();
            chevronContainer.Children.Add(chevron);
            chevron.Name = "PART_ExpandCollapseChevron";
            nameScope.Register("PART_ExpandCollapseChevron", chevron);
            // The chevron's look comes from a control theme looked up by key rather than from this
            // template.
            SetOrBind(chevron, StyledElement.ThemeProperty, new StaticResourceExtension("FluentTreeViewExpandCollapseChevron").ProvideValue(provider), BindingPriority.Template);
            // The chevron is not focusable, so keyboard focus stays on the item and not on its
            // toggle.
            chevron.SetValue(InputElement.FocusableProperty, false, BindingPriority.Template);
            // Two-way binding keeps the toggle and IsExpanded in step: clicking the chevron
            // expands or collapses the item, and expanding it from code checks the chevron.
            chevron.Bind(ToggleButton.IsCheckedProperty, new TemplateBinding(TreeViewItem.IsExpandedProperty) { Mode = BindingMode.TwoWay }.ProvideValue());
            // The chevron is ended before its container, which keeps the inside-out order of
            // EndInit calls.
            chevron.EndInit();
            chevronContainer.EndInit();

            var headerPresenter = new ContentPresenter();
            headerPresenter.BeginInit();
            header.Children.Add(headerPresenter);
            headerPresenter.Name = "PART_HeaderPresenter";
            nameScope.Register("PART_HeaderPresenter", headerPresenter);
            // Placed in the star column, to the right of the chevron.
            headerPresenter.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            headerPresenter.SetValue(InputElement.FocusableProperty, false, BindingPriority.Template);
            // The background is set at template priority, so a value set directly on the presenter
            // takes precedence over it.
            headerPresenter.SetValue(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);
            headerPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(HeaderedItemsControl.HeaderProperty).ProvideValue());
            headerPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(HeaderedItemsControl.HeaderTemplateProperty).ProvideValue());
            headerPresenter.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(Layoutable.HorizontalAlignmentProperty).ProvideValue());
            headerPresenter.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(Layoutable.VerticalAlignmentProperty).ProvideValue());
            // The item's Padding is applied as the presenter's Margin, so padding insets the
            // header content inside the row, not the whole item.
            headerPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());
            headerPresenter.EndInit();

            // Header and layout root end only after all of their children have been added and
            // ended.
            header.EndInit();
            layoutRoot.EndInit();

            var itemsPresenter = new ItemsPresenter();
            itemsPresenter.BeginInit();
            root.Children.Add(itemsPresenter);
            itemsPresenter.Name = "PART_ItemsPresenter";
            nameScope.Register("PART_ItemsPresenter", itemsPresenter);
            // Child items are shown only while the item is expanded; collapsing it hides the whole
            // subtree below.
            itemsPresenter.Bind(Visual.IsVisibleProperty, new TemplateBinding(TreeViewItem.IsExpandedProperty).ProvideValue());
            // Children are laid out in whatever ItemsPanel the item declares.
            itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty).ProvideValue());
            itemsPresenter.EndInit();

            // The root is ended last and returned; the caller uses it as the templated control's
            // visual child.
            root.EndInit();
            return root;
        }

        /// <summary>
        /// Each geometry builder parses its fixed path-markup string into a new StreamGeometry on
        /// every call, so no instance is shared between the places that use it.
        /// </summary>
        public static object BuildChevronDownGeometry(IServiceProvider provider)
        {
            return StreamGeometry.Parse("M257.2,177.4c-8.3,0-16.6-3.2-23-9.5l-89.4-89.4-89.4,89.4c-12.7,12.7-33.3,12.7-46,0-12.7-12.7-12.7-33.3,0-46L121.9,9.5c12.7-12.7,33.3-12.7,46,0l112.4,112.4c12.7,12.7,12.7,33.3,0,46s-14.7,9.5-23,9.5Z");
        }

        public static object BuildArrowDownLargeGeometry(IServiceProvider provider)
        {
            // Parsing happens at call time, so malformed markup in any of these strings would
            // throw only when the resource is first built.
            return StreamGeometry.Parse("M1939 486L2029 576L1024 1581L19 576L109 486L1024 1401L1939 486Z");
        }

        public static object BuildCheckmarkGeometry(IServiceProvider provider)
        {
            // Returned as object, like every builder here, so all builders share one signature and
            // can be used the same way.
            return StreamGeometry.Parse("M 1145.607177734375,430 C1145.607177734375,430 1141.449951171875,435.0772705078125 1141.449951171875,435.0772705078125 1141.449951171875,435.0772705078125 1139.232177734375,433.0999755859375 1139.232177734375,433.0999755859375 1139.232177734375,433.0999755859375 1138,434.5538330078125 1138,434.5538330078125 1138,434.5538330078125 1141.482177734375,438 1141.482177734375,438 1141.482177734375,438 1141.96875,437.9375 1141.96875,437.9375 1141.96875,437.9375 1147,431.34619140625 1147,431.34619140625 1147,431.34619140625 1145.607177734375,430 1145.607177734375,430 z");
        }

        public static object BuildCloseIconGeometry(IServiceProvider provider)
        {
            return StreamGeometry.Parse("M306.9,282.54l58.7-58.7c7.81-7.81,7.81-20.47,0-28.28-7.81-7.81-20.47-7.81-28.29,0l-58.7,58.7-58.7-58.7c-7.81-7.81-20.47-7.81-28.28,0s-7.81,20.47,0,28.28l58.7,58.7-58.7,58.7c-7.81,7.81-7.81,20.47,0,28.29,3.91,3.91,9.02,5.86,14.14,5.86s10.24-1.95,14.14-5.86l58.7-58.7,58.7,58.7c3.91,3.91,9.02,5.86,14.14,5.86s10.24-1.95,14.14-5.86c7.81-7.81,7.81-20.47,0-28.29l-58.7-58.7Z");
        }

        public static object BuildVisibilityIconGeometry(IServiceProvider provider)
        {
            // This geometry and the next one are built separately; the resources that use them
            // choose which to show.
            return StreamGeometry.Parse("M12 4.5C7 4.5 2.73 7.61 1 12C2.73 16.39 7 19.5 12 19.5C17 19.5 21.27 16.39 23 12C21.27 7.61 17 4.5 12 4.5ZM12 17C9.24 17 7 14.76 7 12C7 9.24 9.24 7 12 7C14.76 7 17 9.24 17 12C17 14.76 14.76 17 12 17ZM12 9C10.34 9 9 10.34 9 12C9 13.66 10.34 15 12 15C13.66 15 15 13.66 15 12C15 10.34 13.66 9 12 9Z");
        }

        public static object BuildHiddenIconGeometry(IServiceProvider provider)
        {
            return StreamGeometry.Parse("M12 7C14.76 7 17 9.24 17 12C17 12.65 16.87 13.26 16.64 13.83L19.56 16.75C21.07 15.49 22.26 13.86 22.99 12C21.26 7.61 16.99 4.5 11.99 4.5C10.59 4.5 9.25 4.75 8.01 5.2L10.17 7.36C10.74 7.13 11.35 7 12 7ZM2 4.27L4.74 7.01C3.08 8.3 1.78 10.02 1 12C2.73 16.39 7 19.5 12 19.5C13.55 19.5 15.03 19.2 16.38 18.66L19.73 22L21 20.73L3.27 3L2 4.27ZM7.53 9.8L9.08 11.35C9.03 11.56 9 11.78 9 12C9 13.66 10.34 15 12 15C12.22 15 12.44 14.97 12.65 14.92L14.2 16.47C13.53 16.8 12.79 17 12 17C9.24 17 7 14.76 7 12C7 11.21 7.2 10.47 7.53 9.8ZM11.84 9.02L14.99 12.17L15.01 12.01C15.01 10.35 13.67 9.01 12.01 9.01L11.84 9.02Z");
        }

        public static object BuildGridIconGeometry(IServiceProvider provider)
        {
            // The markup holds several subpaths, each starting with M, which together make one
            // geometry.
            return StreamGeometry.Parse("M175.04,0H15C6.72,0,0,6.72,0,15V154.93C0,163.21,6.72,169.93,15,169.93H175.04C183.32,169.93,190.04,163.21,190.04,154.93V15C190.04,6.72,183.32,0,175.04,0Z M176.42,137.88C176.42,144.08,171.39,149.11,165.19,149.11H23.71C17.51,149.11,12.48,144.08,12.48,137.88V49.9C12.48,43.7,17.51,38.67,23.71,38.67H165.19C171.39,38.67,176.42,43.7,176.42,49.9V137.88Z M129.64,55.46H146.02V71.84H129.64Z M99.71,55.46H116.09V71.84H99.71Z M69.78,55.46H86.16V71.84H69.78Z M129.64,84.96H146.02V101.34H129.64Z M99.71,84.96H116.09V101.34H99.71Z M69.78,84.96H86.16V101.34H69.78Z M39.85,84.96H56.23V101.34H39.85Z M99.42,114.76H115.8V131.14H99.42Z M69.49,114.76H85.87V131.14H69.49Z M39.56,114.76H55.94V131.14H39.56Z");
        }

        /// <summary>
        /// Builds a brush whose color tracks the accent color resource dynamically. Bind is called
        /// directly with the dynamic resource, so the brush updates whenever that resource changes,
        /// such as after a theme switch.
        /// </summary>
        public static object BuildAccentBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColor").ProvideValue(provider));
            return brush;
        }

        /// <summary>
        /// Each of these brush builders resolves its color through a static resource, so the color
        /// is fixed when the brush is built. A later change to the named color does not reach a
        /// brush that already exists.
        /// </summary>
        public static object BuildAltHighBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            // LocalValue priority makes the resolved color the brush's own value, unless the
            // resource came back as a binding, in which case it is bound instead.
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemAltHighColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildAltMediumHighBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemAltMediumHighColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildAltMediumBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemAltMediumColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildAltMediumLowBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemAltMediumLowColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildBaseHighBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemBaseHighColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildBaseLowBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemBaseLowColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildBaseMediumBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemBaseMediumColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        public static object BuildBaseMediumHighBrush(IServiceProvider provider)
        {
            var brush = new SolidColorBrush();
            SetOrBind(brush, SolidColorBrush.ColorProperty, new StaticResourceExtension("SystemBaseMediumHighColor").ProvideValue(provider), BindingPriority.LocalValue);
            return brush;
        }

        /// <summary>
        /// Applies a resolved resource value to a target property. A BindingBase is bound so that
        /// the target follows it, and the priority argument is then ignored. Any other value is set
        /// once at the given priority.
        /// </summary>
        private static void SetOrBind(AvaloniaObject target, AvaloniaProperty property, object value, BindingPriority priority)
        {
            // The type test runs before SetValue, so a binding object is never stored as the
            // property's literal value.
            if (value is BindingBase binding)
            {
                target.Bind(property, binding);
            }
            else
            {
                // A value whose type doesn't match the property is not converted here; SetValue
                // receives it as is.
                target.SetValue(property, value, priority);
            }
        }
    }
}
