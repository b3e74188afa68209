using SkiaSharp;
using Svg.Model;
using Svg.Skia;
using Telsaren.Mobile.Layout;
using Telsaren.Mobile.Auditions;
using Telsaren.Mobile.Composition;
using Telsaren.Mobile.Diagnostics;
using Telsaren.Mobile.Observation;
using Telsaren.Mobile.Runtime;
using Telsaren.Mobile.VmWork;
using Telsaren.Mobile;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using System.Collections.Concurrent;
using Telsaren.Runtime;
using Telsaren.Runtime.Material;
using Telsaren.Runtime.Cupertino;
using AvaloniaApp = Avalonia.Application;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// ValueEvent is the first member, so it is the default work category.
/// </summary>
public enum MobileVmWorkCategory
{
    ValueEvent,
    HighFrequencyValue,
    Activation,
    Lifecycle
}

/// <summary>
/// Every result except Accepted and Coalesced means the work item was not queued.
/// </summary>
public enum MobileEnqueueStatus
{
    Accepted,
    Coalesced,
    RejectedStale,
    RejectedStopped,
    Faulted
}
