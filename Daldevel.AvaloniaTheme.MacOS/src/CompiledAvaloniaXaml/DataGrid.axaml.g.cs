namespace CompiledAvaloniaXaml {
    
    
    public partial class CheckBoxStyles {
        
        public static unsafe void PopulateDataGridTheme(global::System.IServiceProvider isp, global::Avalonia.Controls.ResourceDictionary rootInstance) {
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(isp, new object[] {
                        DataGridThemeInfo.Singleton}, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/DataGrid.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_root =  rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_14_24_8_1622_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_root;
            context.PushParent(__avalonia_mergeddictionarypopulate_14_24_8_1622_gen);
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_27_6_6_1812_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_14_24_8_1622_gen;
            object __avalonia_MergedDictionaries_27_64_1854 = (object)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen;
            
            __avalonia_MergedDictionaries_27_64_1854 = __avalonia_mergeddictionarypopulate_27_6_6_1812_gen as global::Avalonia.Controls.ResourceDictionary;
            if (__avalonia_MergedDictionaries_27_64_1854 is not null) {
                ((global::Avalonia.Controls.ResourceDictionary)__avalonia_MergedDictionaries_27_64_1854).EnsureCapacity(((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).Count + 23);
            }
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_28_6_1896 = (global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen;
            global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider> __avalonia_ThemeDictionaries_28_79_1979 = (global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider>)__avalonia_mergeddictionarypopulate_28_6_1896.ThemeDictionaries;
            global::Avalonia.Styling.ThemeVariant __avalonia_ThemeDictionaries_28_79_1979_Key = (global::Avalonia.Styling.ThemeVariant)Avalonia.Styling.ThemeVariant.Dark;
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_29_8_1999 = (global::Avalonia.Controls.ResourceDictionary)new global::Avalonia.Controls.ResourceDictionary();
            __avalonia_MergedDictionaries_27_64_1854 = (object)__avalonia_mergeddictionarypopulate_29_8_1999;
            context.PushParent(__avalonia_MergedDictionaries_27_64_1854);
            
            __avalonia_MergedDictionaries_27_64_1854 = __avalonia_mergeddictionarypopulate_29_8_1999 as global::Avalonia.Controls.ResourceDictionary;
            if (__avalonia_MergedDictionaries_27_64_1854 is not null) {
                ((global::Avalonia.Controls.ResourceDictionary)__avalonia_MergedDictionaries_27_64_1854).EnsureCapacity(((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).Count + 20);
            }
            ((global::Avalonia.Controls.IThemeVariantProvider)__avalonia_mergeddictionarypopulate_29_8_1999).Key = global::Avalonia.Styling.ThemeVariant.Dark;
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridColumnHeaderForegroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_1), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridColumnHeaderBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_2), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridColumnHeaderHoveredBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_3), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridColumnHeaderPressedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_4), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridColumnHeaderDraggedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_5), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowGroupHeaderBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_6), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowGroupHeaderPressedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_7), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowGroupHeaderForegroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_8), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowGroupHeaderHoveredBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_9), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowHoveredBackgroundColor", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_10), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowInvalidBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_11), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowSelectedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_12), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowSelectedHoveredBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_13), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowSelectedUnfocusedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_14), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridRowSelectedHoveredUnfocusedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_15), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridCellFocusVisualPrimaryBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_16), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridCellFocusVisualSecondaryBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_17), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridCellInvalidBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_18), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridGridLinesBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_19), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_1999).AddDeferred("DataGridDetailsPresenterBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_20), context));
            context.PopParent();
            __avalonia_ThemeDictionaries_28_79_1979.Add(__avalonia_ThemeDictionaries_28_79_1979_Key, __avalonia_mergeddictionarypopulate_29_8_1999);
            global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider> __avalonia_ThemeDictionaries_28_79_2801_Host = (global::System.Collections.Generic.IDictionary<global::Avalonia.Styling.ThemeVariant, global::Avalonia.Controls.IThemeVariantProvider>)__avalonia_mergeddictionarypopulate_28_6_1896.ThemeDictionaries;
            global::Avalonia.Styling.ThemeVariant __avalonia_ThemeDictionaries_28_79_2801_Host_Key = (global::Avalonia.Styling.ThemeVariant)Avalonia.Styling.ThemeVariant.Default;
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_29_8_2870 = (global::Avalonia.Controls.ResourceDictionary)new global::Avalonia.Controls.ResourceDictionary();
            __avalonia_MergedDictionaries_27_64_1854 = (object)__avalonia_mergeddictionarypopulate_29_8_2870;
            context.PushParent(__avalonia_MergedDictionaries_27_64_1854);
            
            __avalonia_MergedDictionaries_27_64_1854 = __avalonia_mergeddictionarypopulate_29_8_2870 as global::Avalonia.Controls.ResourceDictionary;
            if (__avalonia_MergedDictionaries_27_64_1854 is not null) {
                ((global::Avalonia.Controls.ResourceDictionary)__avalonia_MergedDictionaries_27_64_1854).EnsureCapacity(((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).Count + 20);
            }
            ((global::Avalonia.Controls.IThemeVariantProvider)__avalonia_mergeddictionarypopulate_29_8_2870).Key = global::Avalonia.Styling.ThemeVariant.Default;
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridColumnHeaderForegroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_21), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridColumnHeaderBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_22), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridColumnHeaderHoveredBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_23), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridColumnHeaderPressedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_24), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridColumnHeaderDraggedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_25), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowGroupHeaderBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_26), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowGroupHeaderPressedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_27), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowGroupHeaderForegroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_28), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowGroupHeaderHoveredBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_29), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowHoveredBackgroundColor", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_30), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowInvalidBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_31), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowSelectedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_32), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowSelectedHoveredBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_33), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowSelectedUnfocusedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_34), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridRowSelectedHoveredUnfocusedBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_35), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridCellFocusVisualPrimaryBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_36), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridCellFocusVisualSecondaryBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_37), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridCellInvalidBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_38), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridGridLinesBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_39), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_29_8_2870).AddDeferred("DataGridDetailsPresenterBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_40), context));
            context.PopParent();
            __avalonia_ThemeDictionaries_28_79_2801_Host.Add(__avalonia_ThemeDictionaries_28_79_2801_Host_Key, __avalonia_mergeddictionarypopulate_29_8_2870);
            ((global::System.Collections.Generic.IDictionary<object, object>)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).Add("ListAccentLowOpacity", (double)0.6);
            ((global::System.Collections.Generic.IDictionary<object, object>)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).Add("ListAccentMediumOpacity", (double)0.8);
            ((global::System.Collections.Generic.IDictionary<object, object>)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).Add("DataGridSortIconMinWidth", (double)32);
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowGroupHeaderIconClosedPath", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_41), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowGroupHeaderIconOpenedPath", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_42), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_43), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowSelectedBackgroundOpacity", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_44), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowSelectedHoveredBackgroundOpacity", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_45), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowSelectedUnfocusedBackgroundOpacity", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_46), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowSelectedHoveredUnfocusedBackgroundOpacity", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_47), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridCellBackgroundBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_48), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridCurrencyVisualPrimaryBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_49), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridFillerColumnGridLinesBrush", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_50), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridCellTextBlockTheme", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_51), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridCellTextBoxTheme", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_52), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred(typeof(global::Avalonia.Controls.DataGridCell), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_53), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred(typeof(global::Avalonia.Controls.DataGridColumnHeader), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_55), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridTopLeftColumnHeader", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_57), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred(typeof(global::Avalonia.Controls.Primitives.DataGridRowHeader), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_59), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred(typeof(global::Avalonia.Controls.DataGridRow), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_61), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred("DataGridRowGroupExpanderButtonTheme", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_63), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred(typeof(global::Avalonia.Controls.DataGridRowGroupHeader), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_65), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_27_6_6_1812_gen).AddDeferred(typeof(global::Avalonia.Controls.DataGrid), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataGridBuilders.Build_67), context));
            context.PopParent();
            global::Avalonia.StyledElement __avalonia__x0411 = (object)__avalonia_root as global::Avalonia.StyledElement;
            if (__avalonia__x0411 is not null) {
                global::Avalonia.Controls.NameScope.SetNameScope(__avalonia__x0411, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        
        public static global::Avalonia.Controls.ResourceDictionary CreateDataGridTheme(global::System.IServiceProvider isp) {
            global::Avalonia.Controls.ResourceDictionary ret = new global::Avalonia.Controls.ResourceDictionary();
            PopulateDataGridTheme(isp, ret);
            return ret;
        }
        
        public static unsafe void PopulateDataValidationErrorsTheme(global::System.IServiceProvider isp, global::Avalonia.Controls.ResourceDictionary rootInstance) {
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(isp, new object[] {
                        DataValidationErrorsThemeInfo.Singleton}, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/DataValidationErrors.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_root =  rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_1_24_8_38_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_root;
            context.PushParent(__avalonia_mergeddictionarypopulate_1_24_8_38_gen);
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_6_6_6_274_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_1_24_8_38_gen;
            object __avalonia_MergedDictionaries_6_64_316 = (object)__avalonia_mergeddictionarypopulate_6_6_6_274_gen;
            
            __avalonia_MergedDictionaries_6_64_316 = __avalonia_mergeddictionarypopulate_6_6_6_274_gen as global::Avalonia.Controls.ResourceDictionary;
            if (__avalonia_MergedDictionaries_6_64_316 is not null) {
                ((global::Avalonia.Controls.ResourceDictionary)__avalonia_MergedDictionaries_6_64_316).EnsureCapacity(((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).Count + 2);
            }
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).AddDeferred(typeof(global::Avalonia.Controls.DataValidationErrors), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataValidationErrorsBuilders.Build_1), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).AddDeferred("TooltipDataValidationErrors", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DataValidationErrorsBuilders.Build_4), context));
            context.PopParent();
            global::Avalonia.StyledElement __avalonia__x0411 = (object)__avalonia_root as global::Avalonia.StyledElement;
            if (__avalonia__x0411 is not null) {
                global::Avalonia.Controls.NameScope.SetNameScope(__avalonia__x0411, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        
        public static global::Avalonia.Controls.ResourceDictionary CreateDataValidationErrorsTheme(global::System.IServiceProvider isp) {
            global::Avalonia.Controls.ResourceDictionary ret = new global::Avalonia.Controls.ResourceDictionary();
            PopulateDataValidationErrorsTheme(isp, ret);
            return ret;
        }
        
        public static unsafe void PopulateDrawerPageTheme(global::System.IServiceProvider isp, global::Avalonia.Controls.ResourceDictionary rootInstance) {
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(isp, new object[] {
                        DrawerPageThemeInfo.Singleton}, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/DrawerPage.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_root =  rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_1_24_8_38_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_root;
            context.PushParent(__avalonia_mergeddictionarypopulate_1_24_8_38_gen);
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_6_6_6_274_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_1_24_8_38_gen;
            object __avalonia_MergedDictionaries_6_64_316 = (object)__avalonia_mergeddictionarypopulate_6_6_6_274_gen;
            
            __avalonia_MergedDictionaries_6_64_316 = __avalonia_mergeddictionarypopulate_6_6_6_274_gen as global::Avalonia.Controls.ResourceDictionary;
            if (__avalonia_MergedDictionaries_6_64_316 is not null) {
                ((global::Avalonia.Controls.ResourceDictionary)__avalonia_MergedDictionaries_6_64_316).EnsureCapacity(((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).Count + 4);
            }
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).AddDeferred("DrawerPaneButtonIcon", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DrawerPageBuilders.Build_1), context));
            ((global::System.Collections.Generic.IDictionary<object, object>)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).Add("NavigationControlNavBarHeight", (double)48);
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).AddDeferred("NavigationControlNavBarBackground", Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DrawerPageBuilders.Build_2), context));
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_6_6_6_274_gen).AddDeferred(typeof(global::Avalonia.Controls.DrawerPage), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DrawerPageBuilders.Build_3), context));
            context.PopParent();
            global::Avalonia.StyledElement __avalonia__x0411 = (object)__avalonia_root as global::Avalonia.StyledElement;
            if (__avalonia__x0411 is not null) {
                global::Avalonia.Controls.NameScope.SetNameScope(__avalonia__x0411, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        
        public static global::Avalonia.Controls.ResourceDictionary CreateDrawerPageTheme(global::System.IServiceProvider isp) {
            global::Avalonia.Controls.ResourceDictionary ret = new global::Avalonia.Controls.ResourceDictionary();
            PopulateDrawerPageTheme(isp, ret);
            return ret;
        }
        
        public static unsafe void PopulateDropDownButtonTheme(global::System.IServiceProvider isp, global::Avalonia.Controls.ResourceDictionary rootInstance) {
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(isp, new object[] {
                        DropDownButtonThemeInfo.Singleton}, "avares://Daldevel.AvaloniaTheme.MacOS/Controls/DropDownButton.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_root =  rootInstance;
            global::Avalonia.Controls.ResourceDictionary __avalonia_mergeddictionarypopulate_1_24_8_38_gen = (global::Avalonia.Controls.ResourceDictionary)__avalonia_root;
            context.PushParent(__avalonia_mergeddictionarypopulate_1_24_8_38_gen);
            ((global::Avalonia.Controls.ResourceDictionary)__avalonia_mergeddictionarypopulate_1_24_8_38_gen).AddDeferred(typeof(global::Avalonia.Controls.DropDownButton), Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate*<global::System.IServiceProvider, object>)(&DropDownButtonBuilders.Build_1), context));
            context.PopParent();
            global::Avalonia.StyledElement __avalonia__x0411 = (object)__avalonia_root as global::Avalonia.StyledElement;
            if (__avalonia__x0411 is not null) {
                global::Avalonia.Controls.NameScope.SetNameScope(__avalonia__x0411, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        
        public static global::Avalonia.Controls.ResourceDictionary CreateDropDownButtonTheme(global::System.IServiceProvider isp) {
            global::Avalonia.Controls.ResourceDictionary ret = new global::Avalonia.Controls.ResourceDictionary();
            PopulateDropDownButtonTheme(isp, ret);
            return ret;
        }
    }
}
