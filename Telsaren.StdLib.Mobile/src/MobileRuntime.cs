using SkiaSharp;
using Svg.Model;
using Svg.Skia;
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using System.Collections.Concurrent;
using Telsaren.Runtime;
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
    Lifecycle,
    ContinuousGesture,
    DiscreteGesture
}

/// <summary>
/// Every result except Accepted and Coalesced means the work item was not queued; AdmittedToFrontend
/// means the presentation took the input itself, without the VM.
/// </summary>
public enum MobileEnqueueStatus
{
    Accepted,
    Coalesced,
    RejectedStale,
    RejectedStopped,
    Faulted,
    AdmittedToFrontend
}
