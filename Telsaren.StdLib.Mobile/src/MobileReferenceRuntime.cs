/*
 * Declares a static class marked CompilerGlobalScope that holds a single fixed Guid key,
 * LifecycleHandlesKey, which is visible only within this assembly.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using System.Runtime.CompilerServices;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Transformation;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.Rendering;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Telsaren.Mobile.Layout;
using Telsaren.Runtime.UI;
using Telsaren.VM;
namespace Telsaren.StdLib.Mobile;

[CompilerGlobalScope]
public static class MobileReferenceRuntime
{
/// <summary>
/// Parsed once from the literal when the type initializes, so every reader within the assembly sees
/// the same key value.
/// </summary>
internal static readonly Guid LifecycleHandlesKey = new("e57eb165-35d9-4920-bf09-48e24d0a8a8c");
}
