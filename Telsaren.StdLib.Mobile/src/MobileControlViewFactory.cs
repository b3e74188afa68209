/*
 * Maps the binding's type name to the matching mobile adapter view, and each view is built from
 * the same binding. Unrecognised names throw instead of returning a fallback view.
 */
using System;
using Avalonia.Controls;

namespace Telsaren.StdLib.Mobile;

/// <summary>Creates the renderer-specific view for a backend-neutral control binding.</summary>
public static class MobileControlViewFactory
{
    /// <summary>
    /// The string switch matches exactly and is case-sensitive, so "button" or "Button " reaches
    /// the discard arm. A null TypeName also lands there and throws NotSupportedException with an
    /// empty name in the message.
    /// </summary>
    public static IMobileControlAdapter Create(MobileControlViewBinding binding) =>
        binding.TypeName switch
        {
            "Button" => new MobileButtonView(binding),
            "Label" => new MobileLabelView(binding),
            "TextField" => new MobileTextFieldView(binding),
            "TextArea" => new MobileTextAreaView(binding),
            "SearchField" => new MobileSearchFieldView(binding),
            "ToggleSwitch" => new MobileToggleSwitchView(binding),
            "Slider" => new MobileSliderView(binding),
            "ProgressBar" => new MobileProgressBarView(binding),
            "TimePicker" => new MobileTimePickerView(binding),
            "DatePicker" => new MobileDatePickerView(binding),
            "ColourPicker" => new MobileColourPickerView(binding),
            "ListBox" => new MobileListBoxView(binding),
            "PopupMenu" => new MobilePopupMenuView(binding),
            "TreeView" => new MobileTreeViewView(binding),
            "ImageViewer" => new MobileImageViewerView(binding),
            "Canvas" => new MobileCanvasView(binding),
            "Expander" => new MobileExpanderView(binding),
            "MarkdownViewer" => new MobileMarkdownViewerView(binding),
            _ => throw new NotSupportedException(
                $"The control type '{binding.TypeName}' has no production " +
                "Mobile binding yet.")
        };
}
