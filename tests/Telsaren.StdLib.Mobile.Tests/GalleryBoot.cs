using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile.Tests;

/// <summary>
/// The gallery sample (stubs/sample-app/gallery) started as the Mobile Preview starts it: a
/// MobileBootApplication with the desktop lifetime and a shown window, on a ServiceHost. The test
/// plays the app's part through the natives 006 registered in the VM.
/// </summary>
internal sealed class GalleryBoot
{
    private MobileExecutionSession _execution = null!;

    public MobileBootApplication App { get; private set; } = null!;
    public Window Window { get; private set; } = null!;

    public static GalleryBoot Start(double width = 390, double height = 760)
    {
        var gallery = new GalleryBoot();
        var host = new ServiceHost("gallery");
        MobileBootApplication.CreateHost = () => host;
        // The preview's geometry falls back to the window of the application that set it first.
        MobileBootApplication.NativeGeometryProvider = null;
        MobileBootApplication.ExecutionCreatedForQualification = (_, execution) => gallery._execution = execution;
        gallery.App = MobilePreviewMenus.CreateApplication();
        gallery.App.ApplicationLifetime = new ClassicDesktopStyleApplicationLifetime();
        gallery.App.OnFrameworkInitializationCompleted();
        gallery.Window = ((IClassicDesktopStyleApplicationLifetime)gallery.App.ApplicationLifetime).MainWindow!;
        gallery.Window.Width = width;
        gallery.Window.Height = height;
        gallery.Window.Show();
        gallery.App.ObserveVisibility(new MobileVisibility(true, true));
        gallery.Wait(gallery._execution.Ready);
        gallery.Presented();
        return gallery;
    }

    /// <summary>Runs the UI thread until the task ends (the VM runs on its own thread), then lets the views settle.</summary>
    public T Wait<T>(Task<T> task) { Wait((Task)task); return task.Result; }
    public void Wait(Task task)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(20); !task.IsCompleted && DateTime.UtcNow < deadline; Thread.Sleep(5))
            Dispatcher.UIThread.RunJobs();
        task.WaitAsync(TimeSpan.Zero).GetAwaiter().GetResult();
        for (var round = 0; round < 20; round++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(5); }
        Window.CaptureRenderedFrame();
    }

    /// <summary>Runs app code on the VM thread with the page on top of the selected stack.</summary>
    public T OnVm<T>(Func<VM.VM, TelsarenInstance, T> app) => Wait(_execution.InspectOnOwner(vm =>
    {
        var current = typeof(MobileExecutionSession).GetProperty("Current", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(_execution)!;
        return app(vm, (TelsarenInstance)current.GetType().GetField("Instance")!.GetValue(current)!);
    }));

    /// <summary>A property of one of the current page's controls, as the app reads it.</summary>
    public Value Property(string control, string property) => OnVm((_, page) => page.GetField(control).AsObject.GetProperty(property));

    /// <summary>Sets a property of one of the current page's controls through the setter 006 registered, as the app's assignment does.</summary>
    public void Set(string control, string property, Value value) => OnVm((vm, page) =>
    {
        var self = page.GetField(control);
        var setters = (Dictionary<(string, string), NativeFn>)typeof(VM.VM).GetField("_setters", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(vm)!;
        return setters[(self.AsObject.Class.Name, property)](vm, [self, value]);
    });

    /// <summary>Calls a navigation native (MobileTabs of the app, or the page's MobileNavigation) and waits for its task.</summary>
    public void Navigate(string method, Func<VM.VM, Value[]> args, bool tabs = false)
    {
        Wait(OnVm((vm, page) => vm.InvokeByName(tabs ? page.GetProperty("Application").AsObject.GetProperty("Tabs") : page.GetProperty("Navigation"), method, args(vm)).AsTask.HostCompletion));
        Presented();
    }

    /// <summary>Waits until the page on top of the selected stack is the one presented.</summary>
    public void Presented()
    {
        for (var round = 0; round < 200 && !Wait(_execution.HasCurrentPresentationForTest()); round++) Thread.Sleep(10);
    }

    /// <summary>Adds a handler to an event of the current page (or of one of its controls) that records its arguments.</summary>
    public List<string> Handle(string? control, string declaringType, string eventName)
    {
        var seen = new List<string>();
        OnVm((vm, page) =>
        {
            vm.DefineNative("$gallery." + eventName, 1, (_, args) => { lock (seen) seen.Add(args[0].ToString()); return Value.Bool(true); });
            vm.TryGetGlobal("$gallery." + eventName, out var handler);
            (control == null ? page : page.GetField(control).AsObject).SetField(EventRuntimeNames.EventField(declaringType, eventName), vm.CreateArray([handler]));
            return 0;
        });
        return seen;
    }

    public IEnumerable<T> Views<T>() where T : Visual => Window.GetVisualDescendants().OfType<T>().Where(view => view.IsEffectivelyVisible);
    public T View<T>() where T : Visual => Views<T>().First();
    public Point Centre(Visual view, Point? offset = null) => view.TranslatePoint(offset ?? new Point(view.Bounds.Width / 2, view.Bounds.Height / 2), Window)!.Value;

    public void Click(Point at)
    {
        Window.MouseDown(at, MouseButton.Left);
        Window.MouseUp(at, MouseButton.Left);
        Wait(Task.CompletedTask);
    }
}
