// The Daldevel.AvaloniaControls namespace that MacOsTheme.KeyedBrushes.axaml.cs and MacOsTheme.SolidBrushes.axaml.cs import.
// Nothing from it is used by the files in the build; its controls (Daldevel.AvaloniaControls.Controls.*)
// are not in this project, so the files that use them stay out of the build (see README).
namespace Daldevel.AvaloniaControls
{
}
