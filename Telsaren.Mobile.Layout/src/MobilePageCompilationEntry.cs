/*
 * Groups what one compiled mobile page carries: its id, factory method name, layout projection and
 * control bindings.
 */
namespace Telsaren.Mobile.Layout;

/// <summary>
/// Optional title and toolbar values default to null, with per-page toolbar items and an inline
/// title.
/// </summary>
public record MobilePageCompilationEntry(
    Guid id,
    string factory_method_name,
    MobileLayoutRuntimeProjection runtime_projection,
    IReadOnlyList<MobileControlBinding> control_bindings,
    string? page_title_binding = null,
    string? toolbar_binding = null,
    IReadOnlyList<MobileToolbarAction>? toolbar_actions = null,
    MobileToolbarPlacement toolbar_placement = MobileToolbarPlacement.PerPageToolbarItems,
    MobilePageTitleStyle page_title_style = MobilePageTitleStyle.Inline);
