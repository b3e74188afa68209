using Avalonia.Controls;

namespace Cupertino;

internal static class NameScopeRegistration
{
    /// <summary>Names a template part and registers it, so a template can be written as one expression.</summary>
    public static T RegisterIn<T>(this T control, INameScope scope, string name) where T : Control
    {
        control.Name = name;
        scope.Register(name, control);
        return control;
    }
}
