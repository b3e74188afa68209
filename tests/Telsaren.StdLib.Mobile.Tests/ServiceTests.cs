/*
 * Starts a sample app through ServiceApp.StartAsync on a ServiceHost, then plays the app's part by
 * calling the natives the library registered, through the App helpers inside Run, which executes
 * on the VM's thread. An asynchronous native returns a VM task, and Await unwraps it; results that
 * depend on the UI, timers or background work are polled with Until or UntilAsync. The host keeps
 * checkpoints, output, storage folders and the audio device where the test can inspect them
 * directly. Each test calls Close at its end, which closes the window and clears the boot's static
 * geometry provider for the next start.
 */
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Telsaren.Compiler;
using Telsaren.DebugProtocol;
using Telsaren.MobileDocumentPicker;
using Telsaren.VM;
using Telsaren.VM.Debugging;
using Xunit;
using static Telsaren.StdLib.Mobile.Tests.ServiceApp;

namespace Telsaren.StdLib.Mobile.Tests;

// Each test plays the app's part: it calls the natives the library registered, with the arguments
// the app's code would pass, and checks what the service did.
public class ClipboardAndMessageTests
{
    [AvaloniaFact]
    public async Task TextSetByTheAppIsOnTheSystemClipboardAndReadsBack()
    {
        // Copies the navigation sample into the host's Resources folder and boots it.
        var app = await StartAsync(new ServiceHost("navigation"));
        // Run needs a result, so calls that return nothing return 0.
        await app.Run(vm => { vm.Set("Clipboard", "Text", Value.Str("copied by the app")); return 0; });
        Assert.Equal("copied by the app", await app.Window.Clipboard!.TryGetTextAsync());
        // A value written from outside the app must be read back by both clipboard getters.
        await app.Window.Clipboard.SetTextAsync("from another app");
        Assert.Equal(("from another app", true), await app.Run(vm => (vm.Get("Clipboard", "Text").AsString, vm.Get("Clipboard", "HasText").AsBool)));
        app.Close();
    }

    [AvaloniaFact]
    public async Task TheAppsMessageShowsInADialogThatItsButtonCloses()
    {
        var app = await StartAsync(new ServiceHost("navigation"));
        // MessageBox returns Nothing at once; the dialog opens afterwards, so the test polls for
        // an owned window.
        Assert.True((await app.Run(vm => vm.CallShared(null, "MessageBox", Value.Str("Saved.")))).IsNothing);
        var dialog = await Until(() => app.Window.OwnedWindows.FirstOrDefault());
        var content = ((StackPanel)dialog.Content!).Children;
        Assert.Contains(content, child => child is TextBlock { Text: "Saved." });
        var ok = Assert.Single(content.OfType<Button>());
        Assert.Equal("OK", ok.Content);
        ok.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // With a boolean probe, Until waits for true, which here means the dialog has closed.
        await Until(() => app.Window.OwnedWindows.Count == 0);
        app.Close();
    }
}

public class DrawingTests
{
    /// <summary>
    /// Opaque colours packed as ARGB, in the form Pixel returns.
    /// </summary>
    private const uint Red = 0xFFFF0000, Blue = 0xFF0000FF;

    // The sample's Continue button becomes a Canvas.
    private static ServiceHost CanvasApp() => new("navigation",
        image => image.Replace("{ \"name\": \"Continue\", \"class\": \"Button\", \"properties\": { \"Text\": \"Continue\" } }", "{ \"name\": \"Continue\", \"class\": \"Canvas\" }"),
        manifest => Regex.Replace(manifest, "(\"MemberName\": \"Continue\",\\s*\"TypeName\": )\"Button\"", "$1\"Canvas\""));

    /// <summary>
    /// Scans every pixel of a size × size square and is true when any of them has the colour; it is
    /// used where the exact pixels a glyph covers are not fixed.
    /// </summary>
    private static bool Drawn(Telsaren.VM.VM vm, Value picture, int size, uint colour) =>
        Enumerable.Range(0, size).Any(x => Enumerable.Range(0, size).Any(y => Pixel(vm, picture, x, y) == colour));

    /// <summary>
    /// Pixel returns the packed ARGB as an integer, cast to uint to compare with the constants.
    /// </summary>
    private static uint Pixel(Telsaren.VM.VM vm, Value picture, int x, int y) => (uint)vm.Call("Picture", "Pixel", picture, Value.Int(x), Value.Int(y)).AsInt;

    [AvaloniaFact]
    public async Task TheAppDrawsIntoAPictureAndACanvasAndDrawsSvgAndSymbolPictures()
    {
        var app = await StartAsync(CanvasApp());
        var pixels = await app.Run(vm =>
        {
            var picture = vm.New("Picture", Value.Dbl(40), Value.Dbl(40));
            var g = vm.Get("Picture", "Graphics", picture);
            vm.Set("Graphics", "DrawingColour", g, Value.Colour(Red));
            // Fills 0..10 in red, so pixel (5, 5) is red.
            vm.Call("Graphics", "FillRectangle", g, Value.Dbl(0), Value.Dbl(0), Value.Dbl(10), Value.Dbl(10));
            vm.Set("Graphics", "PenSize", g, Value.Dbl(2));
            // A 2-pixel red line along y = 20, so pixel (5, 20) is red.
            vm.Call("Graphics", "DrawLine", g, Value.Dbl(0), Value.Dbl(20), Value.Dbl(40), Value.Dbl(20));
            var path = vm.New("GraphicsPath");
            // A triangle (20,30), (40,30), (40,40) filled in blue. (38, 32) lies inside it; (25,
            // 35) lies below the edge from (20,30) to (40,40), whose height at x = 25 is 32.5, so
            // it stays 0.
            vm.Call("GraphicsPath", "MoveToPoint", path, Value.Dbl(20), Value.Dbl(30));
            vm.Call("GraphicsPath", "AddLineToPoint", path, Value.Dbl(40), Value.Dbl(30));
            vm.Call("GraphicsPath", "AddLineToPoint", path, Value.Dbl(40), Value.Dbl(40));
            vm.Call("GraphicsPath", "Close", path);
            vm.Set("Graphics", "DrawingColour", g, Value.Colour(Blue));
            vm.Call("Graphics", "FillPath", g, path);
            vm.Set("Graphics", "FontSize", g, Value.Dbl(30));
            // Measured at font size 30; the assert only needs a width above 10.
            var textWidth = vm.Call("Graphics", "TextWidth", g, Value.Str("W")).AsDouble;
            var text = vm.New("Picture", Value.Dbl(40), Value.Dbl(40));
            // Drawn into a second picture with the default graphics settings; Drawn then looks for
            // opaque black anywhere in it.
            vm.Call("Graphics", "DrawText", vm.Get("Picture", "Graphics", text), Value.Str("■"), Value.Dbl(0), Value.Dbl(0));
            var svg = vm.CallShared("Picture", "FromSVG", vm.Bytes(Encoding.UTF8.GetBytes(
                "<svg xmlns='http://www.w3.org/2000/svg' width='8' height='8'><rect width='8' height='8' fill='#0000ff'/></svg>")));
            // A 20-pixel red symbol; Drawn looks for red within its 20 × 20 square.
            var symbol = vm.CallShared("Picture", "FromSymbol", Value.Int(SystemSymbol.ChevronLeft), Value.Colour(Red), Value.Dbl(20));
            // The 8 × 8 blue SVG is drawn at (30, 0), so pixel (33, 3) is blue.
            vm.Call("Graphics", "DrawPicture", g, svg, Value.Dbl(30), Value.Dbl(0));
            return (Fill: Pixel(vm, picture, 5, 5), Line: Pixel(vm, picture, 5, 20), Path: Pixel(vm, picture, 38, 32), Empty: Pixel(vm, picture, 25, 35),
                Svg: Pixel(vm, picture, 33, 3), textWidth, TextDrawn: Drawn(vm, text, 40, 0xFF000000), SymbolDrawn: Drawn(vm, symbol, 20, Red));
        });
        Assert.Equal((Red, Red, Blue, 0u, Blue), (pixels.Fill, pixels.Line, pixels.Path, pixels.Empty, pixels.Svg));
        Assert.True(pixels.textWidth > 10 && pixels.TextDrawn && pixels.SymbolDrawn);

        // The canvas paints through the app's Paint handler once it is laid out on the page.
        var page = await app.CurrentPage();
        // Registers a Paint handler on the canvas that fills a blue circle through the Graphics
        // passed as args[1], then asks the canvas to repaint.
        await app.Run(vm =>
        {
            var canvas = page.AsObject.GetField("Continue");
            vm.Handle(canvas, "Canvas", "Paint", args =>
            {
                vm.Set("Graphics", "DrawingColour", args[1], Value.Colour(Blue));
                vm.Call("Graphics", "FillOval", args[1], Value.Dbl(0), Value.Dbl(0), Value.Dbl(20), Value.Dbl(20));
            });
            vm.Call("Canvas", "Refresh", canvas);
            return 0;
        });
        // Polls until ToPicture returns an object, since the canvas only paints once it has been
        // laid out.
        var frame = await UntilAsync(() => app.Run(vm => vm.Call("Canvas", "ToPicture", page.AsObject.GetField("Continue"))), value => value.IsObject);
        // The circle has centre (10, 10) and radius 10: (10, 10) is blue, and (1, 1), about 12.7
        // from the centre, stays empty.
        Assert.Equal((Blue, 0u), await app.Run(vm => (Pixel(vm, frame, 10, 10), Pixel(vm, frame, 1, 1))));
        app.Close();
    }

    [AvaloniaFact]
    public async Task PicturesReadFromBytesKeepTheirSizeAndAGradientsShadowHasTheShadowColour()
    {
        var app = await StartAsync(new ServiceHost("navigation"));
        var read = await app.Run(vm =>
        {
            string Size(Value picture) => vm.Get("Picture", "Width", picture).AsDouble + "x" + vm.Get("Picture", "Height", picture).AsDouble;
            // An SVG preceded by the UTF-8 byte order mark must still read as 8 × 8.
            var marked = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("<svg xmlns='http://www.w3.org/2000/svg' width='8' height='8'/>")).ToArray();
            // A viewBox whose numbers are separated by commas must give an 8 × 6 picture.
            var commas = Encoding.UTF8.GetBytes("<svg xmlns='http://www.w3.org/2000/svg' viewBox='0,0,8,6'/>");
            var picture = vm.New("Picture", Value.Dbl(40), Value.Dbl(20));
            var g = vm.Get("Picture", "Graphics", picture);
            vm.Set("Graphics", "ShadowColour", g, Value.Colour(0xFF00FF00));
            vm.Set("Graphics", "ShadowOffsetX", g, Value.Dbl(20));
            // The gradient covers 0..10, and its shadow, moved 20 to the right, covers 20..30, so
            // pixel (25, 5) holds the green shadow colour.
            vm.Call("Graphics", "FillLinearGradient", g, Value.Dbl(0), Value.Dbl(0), Value.Dbl(10), Value.Dbl(10), Value.Colour(Red), Value.Colour(Blue));
            return (Size(vm.CallShared("Picture", "FromBytes", vm.Bytes(marked))), Size(vm.CallShared("Picture", "FromSVG", vm.Bytes(commas))), Pixel(vm, picture, 25, 5));
        });
        Assert.Equal(("8x8", "8x6", 0xFF00FF00u), read);
        app.Close();
    }

    [AvaloniaFact]
    public async Task BadDrawingArgumentsRaiseTheRuntimeErrorsTheCodeNames()
    {
        var app = await StartAsync(new ServiceHost("navigation"));
        var errors = await app.Run(vm =>
        {
            // DiagnosticMessage carries the error kind as a prefix, which the expected strings
            // include.
            string Error(Action call) => Assert.Throws<RuntimeError>(call).DiagnosticMessage;
            var g = vm.Get("Picture", "Graphics", vm.New("Picture", Value.Dbl(10), Value.Dbl(10)));
            return new[]
            {
                Error(() => vm.New("Picture", Value.Dbl(0), Value.Dbl(10))),
                Error(() => vm.New("Picture", Value.Dbl(5000), Value.Dbl(10))),
                Error(() => vm.Set("Graphics", "LineCap", g, Value.Int(3))),
                Error(() => vm.CallShared("Picture", "FromSymbol", Value.Int(SystemSymbol.None), Value.Colour(Red))),
                Error(() => vm.Call("Picture", "Pixel", vm.New("Picture", Value.Dbl(10), Value.Dbl(10)), Value.Int(10), Value.Int(0))),
            };
        });
        Assert.Equal(new[]
        {
            "ArgumentCount error: Picture width and height must be greater than zero.",
            "ArgumentCount error: The blank picture exceeds the Mobile image limit of 4096 × 4096 pixels (≈64 MiB RGBA).",
            "TypeMismatch error: LineCap must be between 0 and 2.",
            "TypeMismatch error: 0 is not a system symbol.",
            "Runtime error: Pixel (10, 0) is outside the picture.",
        }, errors);
        app.Close();
    }
}

public class TimerTests
{
    // A timer the app starts (owned by its page) fires its Action; popping the page stops it.
    [AvaloniaFact]
    public async Task APageOwnedTimerFiresUntilItsPageIsPopped()
    {
        var app = await StartAsync(new ServiceHost("navigation"));
        var main = await app.CurrentPage();
        // Incremented from the VM thread by the timer's Action and read here with Volatile, so the
        // handler uses Interlocked.
        var ticks = 0;
        var (details, timer) = await app.Run(vm =>
        {
            var details = vm.CallShared("Pages", "CreateDetailsPage");
            var timer = vm.New("Timer");
            vm.Set("Timer", "Period", timer, Value.Int(20));
            vm.Handle(timer, "Timer", "Action", _ => Interlocked.Increment(ref ticks));
            return (details, timer);
        });
        // The details page is pushed before the timer is owned and started, so its page is active
        // when Start runs.
        await Await(await app.Run(vm => vm.Call("MobileNavigation", "Push", vm.Get("MobilePage", "Navigation", main), details)));
        await app.Run(vm => { vm.Call("MobilePage", "OwnTimer", details, timer); vm.Call("Timer", "Start", timer); return 0; });
        await Until(() => Volatile.Read(ref ticks) >= 2);
        await Await(await app.Run(vm => vm.Call("MobileNavigation", "Pop", vm.Get("MobilePage", "Navigation", details))));
        Assert.False(await app.Run(vm => vm.Get("Timer", "Enabled", timer).AsBool));
        var stopped = Volatile.Read(ref ticks);
        // About five periods of 20 pass with no new tick once the page has been popped.
        await Task.Delay(100);
        Assert.Equal(stopped, Volatile.Read(ref ticks));
        app.Close();
    }

    [AvaloniaFact]
    public async Task APageOwnedTimerCannotStartWhileItsPageIsCovered()
    {
        var app = await StartAsync(new ServiceHost("navigation"));
        var main = await app.CurrentPage();
        // The first OwnTimer succeeds; a second claim on the same timer is refused.
        var timer = await app.Run(vm => { var timer = vm.New("Timer"); vm.Call("MobilePage", "OwnTimer", main, timer); return timer; });
        Assert.Equal("This Timer is already owned by a page.", await app.Run(vm => Assert.Throws<RuntimeError>(() => vm.Call("MobilePage", "OwnTimer", main, timer)).Message));
        // Pushing a page covers main, so the timer main owns may no longer start.
        await Await(await app.Run(vm => vm.Call("MobileNavigation", "Push", vm.Get("MobilePage", "Navigation", main), vm.CallShared("Pages", "CreateDetailsPage"))));
        var refused = await app.Run(vm => Assert.Throws<RuntimeError>(() => vm.Call("Timer", "Start", timer)).Message);
        Assert.Equal("A page-owned timer can only start while its page is active.", refused);
        app.Close();
    }
}

public class ImportTests
{
    /// <summary>
    /// Writes each file into a new temporary folder and puts their paths, joined by the path
    /// separator, in the environment variable named by SettingDocumentPicker.Setting. The variable
    /// is process-wide, so later picks read it until it is set again.
    /// </summary>
    private static string[] PickFiles(params (string Name, string Text)[] files)
    {
        var folder = Directory.CreateTempSubdirectory("telsaren-picked-").FullName;
        var paths = files.Select(file => Path.Combine(folder, file.Name)).ToArray();
        foreach (var (path, file) in paths.Zip(files)) File.WriteAllText(path, file.Text);
        Environment.SetEnvironmentVariable(SettingDocumentPicker.Setting, string.Join(Path.PathSeparator, paths));
        return paths;
    }

    [AvaloniaFact]
    public async Task PickingTwoFilesCopiesThemIntoTheImportFolderAndHandsTheAppTheirItems()
    {
        var host = new ServiceHost("navigation");
        var app = await StartAsync(host);
        PickFiles(("a.txt", "first"), ("b.csv", "second,file"));
        // Nothing for both arguments: no type filter.
        var items = await Await(await app.Run(vm => vm.CallShared("MobileDocumentPicker", "ImportFiles", Value.NothingValue, Value.NothingValue)));
        var imported = await app.Run(vm => items.AsArray.Select(item => vm.Get("FileSystemItem", "Path", item).AsString).ToArray());
        Assert.Equal(["a.txt", "b.csv"], imported.Select(Path.GetFileName));
        Assert.All(imported, path => Assert.StartsWith(Path.Combine(host.Paths.ApplicationData, "Imports"), path));
        Assert.Equal(["first", "second,file"], imported.Select(File.ReadAllText));
        // 16 bytes: 5 from "first" plus 11 from "second,file".
        Assert.Equal(16L, await app.Run(vm => vm.Get("MobileDocumentPicker", "ImportBytesCopied").AsInt));
        app.Close();
    }

    [AvaloniaFact]
    public async Task AFileOutsideTheRequestedTypesIsRefusedAndNothingIsImported()
    {
        var host = new ServiceHost("navigation");
        var app = await StartAsync(host);
        PickFiles(("photo.png", "png"), ("notes.txt", "text"));
        // The filter is upper-case ".PNG": the error names only notes.txt, so photo.png matched,
        // yet the whole import fails.
        var task = await app.Run(vm => vm.CallShared("MobileDocumentPicker", "ImportFiles", vm.CreateArray([Value.Str(".PNG")]), Value.NothingValue));
        var error = await Assert.ThrowsAsync<RuntimeError>(() => Await(task));
        Assert.Equal("IOError error: Could not import the selected documents: 'notes.txt' does not match the requested file extensions.", error.DiagnosticMessage);
        // Either no Imports folder exists or it is empty, so the file that matched was not copied
        // alone.
        Assert.False(Directory.Exists(Path.Combine(host.Paths.ApplicationData, "Imports")) && Directory.EnumerateFileSystemEntries(Path.Combine(host.Paths.ApplicationData, "Imports")).Any());
        // A wildcard pattern is refused at once by the single-file ImportFile call, before any
        // task is returned.
        var wildcard = await app.Run(vm => Assert.Throws<RuntimeError>(() => vm.CallShared("MobileDocumentPicker", "ImportFile", vm.CreateArray([Value.Str("*.png")]), Value.NothingValue)).Message);
        Assert.Equal("Use file extensions such as 'sqlite' or '.png' without wildcards.", wildcard);
        app.Close();
    }
}

public class PersistenceTests
{
    // The preview's terminate-and-recreate: the session stops, and a new one starts on the same host.
    private static async Task<ServiceApp> RestartAsync(ServiceApp app)
    {
        // A restart keeps the same host, so the new session sees the same checkpoint store and
        // storage folders.
        app.Session.Stop();
        await app.Session.Completion.WaitAsync(TimeSpan.FromSeconds(20));
        return await StartAsync(app.Host);
    }

    [AvaloniaFact]
    public async Task ValuesTheAppSavesAreThereAfterThePreviewRestarts()
    {
        var host = new ServiceHost("navigation");
        var app = await StartAsync(host);
        var page = await app.CurrentPage();
        await app.Run(vm =>
        {
            vm.Set("MobilePage", "RestorationEnabled", page, Value.Bool(true));
            vm.Set("MobilePage", "RestorationState", page, Value.Str("{\"draft\":\"hello\"}"));
            // The Documents path is taken from the $path field of the SpecialFolder's Documents
            // item.
            var notes = vm.New("FileSystemItem", Value.Str(Path.Combine(vm.Get("SpecialFolder", "Documents").AsObject.GetField("$path").AsString, "notes.txt")));
            vm.Call("FileSystemItem", "WriteAllText", notes, Value.Str("kept"));
            return 0;
        });
        // Asks for a checkpoint now instead of waiting for one.
        app.Session.CaptureCheckpoint();
        // The start's own checkpoint may be there already: wait for the one holding the saved state.
        await Until(() => host.Record is { } record && Encoding.UTF8.GetString(record).Contains("draft"));
        app = await RestartAsync(app);
        page = await app.CurrentPage();
        Assert.Equal(("{\"draft\":\"hello\"}", "kept"), await app.Run(vm => (vm.Get("MobilePage", "RestorationState", page).AsString,
            vm.Call("FileSystemItem", "ReadAllText", vm.New("FileSystemItem", Value.Str(Path.Combine(host.Paths.Documents, "notes.txt")))).AsString)));
        app.Close();
    }

    [AvaloniaFact]
    public async Task AnAssignedPathIsKeptAndAReadOfABadPathFaultsItsTask()
    {
        var host = new ServiceHost("navigation");
        var app = await StartAsync(host);
        var (path, read) = await app.Run(vm =>
        {
            var item = vm.New("FileSystemItem", Value.Str("x.txt"));
            // Setting $path to a bare file name resolves it under Documents, as the assert below
            // shows.
            vm.Set("FileSystemItem", "$path", item, Value.Str("notes.txt"));
            // A name containing a NUL character does not throw here; the returned task faults
            // instead.
            return (vm.Get("FileSystemItem", "Path", item).AsString, vm.CallShared("FileSystemItem", "ReadAllTextAsync", Value.Str("bad\0name.txt")));
        });
        Assert.Equal(Path.Combine(host.Paths.Documents, "notes.txt"), path);
        await Assert.ThrowsAsync<RuntimeError>(() => Await(read));
        app.Close();
    }

    [AvaloniaFact]
    public async Task ACorruptStoreIsReportedAndTheAppStartsFresh()
    {
        // A stored record whose payload after its first eight bytes is a truncated JSON object.
        var host = new ServiceHost("navigation") { Record = [0, 0, 0, 0, 0, 0, 0, 1, (byte)'{', (byte)'x'] };
        var app = await StartAsync(host);
        var page = await app.CurrentPage();
        Assert.Equal("{}", await app.Run(vm => vm.Get("MobilePage", "RestorationState", page).AsString));
        Assert.Contains("checkpoint rejected", host.Output);
        // The rejected record is replaced by a checkpoint of the fresh start.
        using var fresh = System.Text.Json.JsonDocument.Parse(await Until(() => host.Record is { Length: > 8 } record && record[8] == '{' && record[9] != 'x' ? record[8..] : null));
        Assert.Equal("Sample Navigation", fresh.RootElement.GetProperty("Application").GetString());
        app.Close();
    }
}

public class NavigationTests
{
    [AvaloniaFact]
    public async Task PushPopAndTabSelectionChangeTheStacksAndFireTheEventsInOrder()
    {
        // The tabs sample, which has a second tab for the selection step.
        var app = await StartAsync(new ServiceHost("tabs"));
        var first = await app.CurrentPage();
        var events = new List<string>();
        var (pushed, tabs) = await app.Run(vm =>
        {
            var pushed = vm.CallShared("Pages", "CreateSecondPage");
            foreach (var (page, name) in new[] { (first, "first"), (pushed, "pushed") })
                foreach (var evt in new[] { "Navigating", "NavigatedFrom", "NavigatedTo" })
                    vm.Handle(page, "MobilePage", evt, args => events.Add($"{name}.{evt}:{(MobileNavigationKind)vm.Get("MobileNavigationEventArgs", "Kind", args[1]).AsInt}"));
            var tabs = vm.Get("MobileApplication", "Tabs", vm.Get("MobilePage", "Application", first));
            vm.Handle(tabs, "MobileTabs", "SelectionChanged", _ => events.Add("tabs.SelectionChanged"));
            return (pushed, tabs);
        });
        var navigation = await app.Run(vm => vm.Get("MobilePage", "Navigation", first));
        await Await(await app.Run(vm => vm.Call("MobileNavigation", "Push", navigation, pushed)));
        Assert.Equal((2L, pushed), await app.Run(vm => (vm.Get("MobileNavigation", "StackDepth", navigation).AsInt, vm.Get("MobileNavigation", "CurrentPage", navigation))));
        await Await(await app.Run(vm => vm.Call("MobileNavigation", "Pop", navigation)));
        Assert.Equal(1L, await app.Run(vm => vm.Get("MobileNavigation", "StackDepth", navigation).AsInt));
        await Await(await app.Run(vm => vm.Call("MobileTabs", "Select", tabs, Value.Int(1))));
        Assert.Equal(1L, await app.Run(vm => vm.Get("MobileTabs", "SelectedIndex", tabs).AsInt));
        // The push, the pop and the tab switch each fire Navigating, then NavigatedFrom, then
        // NavigatedTo, and the tab switch ends with SelectionChanged.
        Assert.Equal(["first.Navigating:Push", "first.NavigatedFrom:Push", "pushed.NavigatedTo:Push",
            "pushed.Navigating:Pop", "pushed.NavigatedFrom:Pop", "first.NavigatedTo:Pop",
            "first.Navigating:TabSwitch", "first.NavigatedFrom:TabSwitch", "tabs.SelectionChanged"], events);
        // After the push and the pop, each stack holds one page, and tab 1 is selected.
        var snapshot = await app.Session.SnapshotForTest();
        Assert.Equal((1, 1, 1), (snapshot.SelectedIndex, snapshot.Stacks[0].Pages.Count, snapshot.Stacks[1].Pages.Count));
        app.Close();
    }
}

public class LifecycleTests
{
    [AvaloniaFact]
    public async Task SimulatedLifecycleAndDarkAppearanceFireTheAppsEventsInOrder()
    {
        var app = await StartAsync(new ServiceHost("navigation"));
        var events = new List<string>();
        var page = await app.CurrentPage();
        await app.Run(vm =>
        {
            var application = vm.Get("MobilePage", "Application", page);
            foreach (var evt in new[] { "Activated", "Deactivated", "Backgrounded", "Foregrounded" })
                vm.Handle(application, "MobileApplication", evt, _ => events.Add(evt));
            vm.Handle(application, "Application", "AppearanceChanged", _ => events.Add("AppearanceChanged:" + vm.Get("Application", "IsDarkMode").AsBool));
            return 0;
        });
        // The simulation feeds the boot's effective visibility. Inactive gives Deactivated,
        // Background gives Backgrounded, and following the shown window again gives Foregrounded,
        // then Activated.
        var lifecycle = new MobilePreviewLifecycle(app.Boot.ObserveEffectiveVisibility);
        app.Boot.PreviewLifecycle = lifecycle;
        lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.Inactive);
        lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.Background);
        lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.FollowWindow);
        // Switching the theme to dark must raise AppearanceChanged with IsDarkMode true.
        app.Boot.RequestedThemeVariant = ThemeVariant.Dark;
        await Until(() => events.Count >= 5);
        Assert.Equal(["Deactivated", "Backgrounded", "Foregrounded", "Activated", "AppearanceChanged:True"], events);
        app.Close();
    }
}

public class DuplexAudioTests
{
    [AvaloniaFact]
    public async Task StartMuteQueueAndStopMoveTheRuntimeThroughItsStatesAndFramesReachTheApp()
    {
        var host = new ServiceHost("navigation");
        var app = await StartAsync(host);
        var states = new List<string>();
        var audio = await app.Run(vm =>
        {
            var audio = vm.New("DuplexAudio");
            vm.Handle(audio, "DuplexAudio", "StateChanged", args => states.Add(args[1].AsString));
            return audio;
        });
        Assert.True((await Await(await app.Run(vm => vm.Call("DuplexAudio", "StartAsync", audio)))).AsBool);
        // ReceiveAsync starts before anything is captured, so its task completes only when the
        // frame below arrives.
        var receiving = await app.Run(vm => vm.Call("DuplexAudio", "ReceiveAsync", audio));
        // Four bytes pushed into the host's in-memory device as captured input.
        host.Audio.Capture([1, 0, 2, 0]);
        var frame = await Await(receiving);
        var (sequence, pcm) = await app.Run(vm => (vm.Get("AudioCaptureFrame", "Sequence", frame).AsInt, vm.Get("AudioCaptureFrame", "PCM", frame).AsByteArray()));
        // The first captured frame has sequence number 1 and carries exactly the captured bytes.
        Assert.Equal((1L, "1,0,2,0"), (sequence, string.Join(",", pcm)));
        Assert.True(await app.Run(vm => vm.Call("DuplexAudio", "TryQueuePlayback", audio, frame, Value.Int(1)).AsBool));
        // Render plays what was queued; the device's played bytes must equal the captured ones.
        Assert.Equal(2, host.Audio.Render());
        Assert.Equal([1, 0, 2, 0], host.Audio.Played.ToArray());
        await app.Run(vm => { vm.Set("DuplexAudio", "Muted", audio, Value.Bool(true)); return 0; });
        Assert.True(await app.Run(vm => vm.Get("DuplexAudio", "Muted", audio).AsBool && vm.Get("DuplexAudio", "RenderedFrames", audio).AsInt == 2));
        await Await(await app.Run(vm => vm.Call("DuplexAudio", "StopAsync", audio)));
        Assert.False(await app.Run(vm => vm.Get("DuplexAudio", "Running", audio).AsBool));
        // StateChanged events arrive asynchronously, so the test waits for all three.
        await Until(() => states.Count == 3);
        Assert.Equal(["running", "muted", "stopped"], states);
        app.Close();
    }

    /// <summary>
    /// Presents one end of the pipe as the debugger's transport; Dispose does nothing because the
    /// using statements in the test own the pipes.
    /// </summary>
    private sealed class PipeTransport(Stream pipe) : IDebugTransport
    {
        public bool IsConnected => true;
        public Stream Stream => pipe;
        public void Dispose() { }
    }

    [AvaloniaFact]
    public async Task UnderTheNativeDebuggerTheAppGetsTheDeviceOfTheHostItWraps()
    {
        var host = new ServiceHost("navigation");
        var name = Guid.NewGuid().ToString("N");
        // The server end of the pipe takes the studio's side of the debug protocol.
        using var studio = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        using var pipe = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
        var accepted = studio.WaitForConnectionAsync();
        pipe.Connect();
        await accepted;
        using var debugger = new MobileNativeDebugger(host, new PipeTransport(pipe), TimeSpan.FromSeconds(20));
        // ConfigurationDone is already waiting in the pipe when the run is prepared.
        DebugProtocolSerializer.WriteMessage(studio, new ConfigurationDoneCommand());
        // The hook is static, so the finally block clears it for later tests.
        MobileBootApplication.PrepareExecutionBeforeStart = debugger.PrepareAsync;
        try
        {
            // The boot is handed the debugger as its services, while the host's audio device must
            // still be the one that starts.
            var app = await StartAsync(host, debugger);
            Assert.True((await Await(await app.Run(vm => vm.Call("DuplexAudio", "StartAsync", vm.New("DuplexAudio"))))).AsBool);
            Assert.True(host.Audio.Running);
            app.Close();
        }
        finally { MobileBootApplication.PrepareExecutionBeforeStart = null; }
    }
}
