/*
 * Starts the Mobile Preview through the Preview helper and checks each of its jobs from outside:
 * the window's views, the JSON boot record, the commands it writes, the console output and the
 * app's own field values. Most tests start one sample directory (navigation, tabs or console) with
 * a data directory from Preview.Data(), then act on the window with clicks and key input. The
 * app's state catches up with that input asynchronously, so those checks are polled with
 * Preview.Until rather than asserted once. Scenario lines are read once and shared by every test.
 * The checkpoint test starts twice on one data directory, so its second start can read what its
 * first one wrote.
 */
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Cupertino.Controls;
using Telsaren.StdLib.Mobile;
using Xunit;

namespace Telsaren.Host.Mobile.Tests;

/// <summary>One test per job of the Mobile Preview, each started as Program.cs starts it (see Preview).</summary>
public class PreviewJobTests
{
    /// <summary>
    /// Read once when the class loads; every test that passes a scenario line uses the first one (a
    /// 390 × 844 iPhone 15 in light appearance), and the second one turns the device to landscape
    /// and dark.
    /// </summary>
    private static readonly string[] Scenario = File.ReadAllLines(Path.Combine(Preview.Samples, "scenario.jsonl"));
    private static string Sample(string name) => Path.Combine(Preview.Samples, name);
    /// <summary>
    /// Reads and parses the whole file on each call, so a record rewritten between reads is seen as
    /// it is now.
    /// </summary>
    private static JsonElement Json(string path) => JsonDocument.Parse(File.ReadAllText(path)).RootElement;

    [AvaloniaFact]
    public void StartsOnTheRootPageWithItsControlsAndRecordsTheBoot()
    {
        var preview = Preview.Start(Sample("navigation"), Preview.Data());
        Assert.Equal("Mobile Preview", preview.Window.Title);
        Assert.Equal("Welcome", preview.Find<CupertinoNavigationPage>().RootTitle);
        Control[] views = [preview.Find<MobileLabelView>(), preview.Find<MobileTextFieldView>(), preview.Find<MobileToggleSwitchView>(), preview.Find<MobileSliderView>(), preview.Find<MobileButtonView>()];
        // The five values are compared as one tuple, so a failure reports all of them; the bool?
        // and object casts make the expected tuple's element types match IsChecked and Content.
        Assert.Equal(("Hello from the sample app", "Ada", (bool?)true, 40d, (object)"Continue"),
            (((TextBlock)views[0]).Text, ((TextBox)views[1]).Text, ((ToggleSwitch)views[2]).IsChecked, ((Slider)views[3]).Value, ((Button)views[4]).Content));
        // 003's layout stacks them top to bottom in the manifest's order.
        var tops = views.Select(view => view.TranslatePoint(default, preview.Window)!.Value.Y).ToArray();
        // Sorting the tops ascending must leave them unchanged, so each view sits at or below the
        // one before it.
        Assert.Equal(tops.Order(), tops);
        var record = Json(preview.BootRecord);
        // The boot record must carry the lowercase hex SHA-256 of the app.objoc bytes in the
        // sample.
        Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(Path.Combine(Sample("navigation"), "app.objoc")))), record.GetProperty("ImageSha256").GetString());
        Assert.True(record.GetProperty("Succeeded").GetBoolean());
    }

    [AvaloniaFact]
    public void TabsRootShowsTheSelectedTabsPage()
    {
        var preview = Preview.Start(Sample("tabs"), Preview.Data());
        var tabs = preview.Find<TabControl>();
        Assert.Equal(2, tabs.ItemCount);
        Assert.Equal("This is the first tab", preview.Find<MobileLabelView>().Text);
        // Selects the second tab by clicking the tab item whose container index is 1.
        preview.Click(preview.Find<TabItem>(item => tabs.IndexFromContainer(item) == 1));
        preview.Find<MobileToggleSwitchView>();
        Assert.Equal("This is the second tab", preview.Find<MobileLabelView>().Text);
        Assert.Equal(1, tabs.SelectedIndex);
    }

    [AvaloniaFact]
    public void WithoutAManifestTheImageRunsAsAConsoleProgram()
    {
        var console = Preview.Start(Sample("console"), Preview.Data());
        Assert.NotNull(console.Find<TextBlock>(text => text.Text == "Telsaren image completed"));
        Assert.True(Json(console.BootRecord).GetProperty("Succeeded").GetBoolean());

        // A Resources directory whose app.objoc is plain text; starting on it must show the
        // "cannot be read" message and leave a boot record with Succeeded false and ExitCode 1.
        var unreadable = Directory.CreateDirectory(Path.Combine(Preview.Data(), "Resources")).FullName;
        File.WriteAllText(Path.Combine(unreadable, "app.objoc"), "not an image");
        var failed = Preview.Start(unreadable, Preview.Data());
        Assert.NotNull(failed.Find<TextBlock>(text => text.Text?.StartsWith("Telsaren could not start: The app image cannot be read") == true));
        Assert.Equal((false, 1), (Json(failed.BootRecord).GetProperty("Succeeded").GetBoolean(), Json(failed.BootRecord).GetProperty("ExitCode").GetInt32()));
    }

    [AvaloniaFact]
    public void InputChangesTheStateTheAppHolds()
    {
        var preview = Preview.Start(Sample("navigation"), Preview.Data());
        var name = preview.Find<MobileTextFieldView>();
        preview.Click(name);
        // Moves the caret to the end so the typed text is appended, turning "Ada" into "Ada
        // Lovelace".
        name.CaretIndex = name.Text!.Length;
        Avalonia.Headless.HeadlessWindowExtensions.KeyTextInput(preview.Window, " Lovelace");
        preview.Click(preview.Find<MobileToggleSwitchView>());
        // Clicks at 0.75 of the slider; Volume is then expected to be within 5 of 75.
        preview.Click(preview.Find<MobileSliderView>(), 0.75);
        Preview.Until(() => preview.Field("NameField", "Text").AsString == "Ada Lovelace");
        // The switch starts on (the first test sees IsChecked true), so one click must leave
        // Notifications unchecked.
        Preview.Until(() => !preview.Field("Notifications", "Checked").AsBool);
        Preview.Until(() => Math.Abs(preview.Field("Volume", "Value").AsDouble - 75) < 5);
    }

    [AvaloniaFact]
    public void ScenarioLinesSetTheDeviceViewportInsetsAndAppearance()
    {
        var preview = Preview.Start(Sample("navigation"), Preview.Data(), Scenario[0]);
        var presentation = preview.Presentation!;
        Assert.Equal(("Sample (iPhone 15)", 390d, 844d, 47d, 34d, Avalonia.Styling.ThemeVariant.Light),
            (preview.Window.Title, presentation.Screen.Width, presentation.Screen.Height, presentation.Geometry.SafeTop, presentation.Geometry.SafeBottom, preview.Window.RequestedThemeVariant));
        // A later line turns the device to landscape and dark; the app's page is presented again in it.
        var updates = presentation.ReadUpdatesAsync(new StringReader(Scenario[1] + "\nnot json\n"), default);
        // IsCompleted is also true for a faulted task, so this wait ends once the malformed line
        // has been read.
        Preview.Until(() => updates.IsCompleted);
        Assert.Equal((844d, 390d, Avalonia.Styling.ThemeVariant.Dark), (presentation.Screen.Width, presentation.Screen.Height, preview.Window.RequestedThemeVariant));
        // The text field still holds "Ada" after the page is presented again in the new
        // orientation.
        Assert.Equal("Ada", preview.Find<MobileTextFieldView>().Text);
        // A malformed line ends the updates with its error (Program.cs then exits with 2).
        Assert.ThrowsAny<JsonException>(() => updates.GetAwaiter().GetResult());
    }

    [AvaloniaFact]
    public void MenusWriteCommandsAndSimulateTheLifecycle()
    {
        var preview = Preview.Start(Sample("navigation"), Preview.Data(), Scenario[0]);
        // Flattens the menu tree depth first, each item coming before its own sub-items, so
        // headers at any depth can be found.
        IEnumerable<MenuItem> Items(ItemsControl menu) => menu.Items.OfType<MenuItem>().SelectMany(item => Items(item).Prepend(item));
        // Single throws unless exactly one menu item has the header.
        void Run(string header) => Items(preview.Find<Menu>()).Single(item => (string?)item.Header == header).Command!.Execute(null);
        foreach (var header in new[] { "Rotate Device", "Show Keyboard", "Dark Appearance", "iPad Air" })
            Run(header);
        // Each command is written with the prefix; removing it leaves the command words, with
        // "iPad Air" written as "device:ipad-air".
        Assert.Equal(["rotate", "keyboard", "appearance", "device:ipad-air"], preview.Commands.Select(line => line.Replace("TELSAREN-MOBILE-PREVIEW-COMMAND:", "")));

        // Reads the session's private _lifecycle field by reflection inside InspectOnOwner and
        // returns its State.
        MobileVisibility Observed() => preview.Wait(preview.Execution!.InspectOnOwner(_ => ((MobileLifecycle)typeof(MobileExecutionSession)
            .GetField("_lifecycle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(preview.Execution)!).State));
        // Background must give (false, false), Deactivate (true, false) and Activate (true, true),
        // each checked in turn after its menu item runs.
        foreach (var (header, visibility) in new[] { ("Background App", new MobileVisibility(false, false)), ("Deactivate App", new(true, false)), ("Activate App", new(true, true)) })
        {
            Run(header);
            Preview.Until(() => Observed() == visibility);
        }
    }

    [AvaloniaFact]
    public void CheckpointRestoresTheSelectedTabAtTheNextStartAndOnRecreate()
    {
        var data = Preview.Data();
        var first = Preview.Start(Sample("tabs"), data);
        first.Click(first.Find<TabItem>(item => first.Find<TabControl>().IndexFromContainer(item) == 1));
        // Waits for a revision above 1, not just for the file to exist.
        Preview.Until(() => File.Exists(first.CheckpointRecord) && ReadRecord(first.CheckpointRecord).Revision > 1);
        var (_, record) = ReadRecord(first.CheckpointRecord);
        // The saved SelectedTab must be the Id of the second entry in Stacks, the tab that was
        // clicked.
        Assert.Equal(record.GetProperty("Stacks")[1].GetProperty("Id").GetString(), record.GetProperty("SelectedTab").GetString());

        // The process ends without closing the app (as the system ends a backgrounded app); the
        // next start comes back on the second tab, and so does a terminate-and-recreate.
        var output = new StringWriter();
        // Console output is captured so the terminate and recreate lines can be read; the finally
        // block puts the previous writer back.
        var standard = Console.Out;
        Console.SetOut(output);
        try
        {
            // Starts again on the same data directory, with recreate set.
            var next = Preview.Start(Sample("tabs"), data, recreate: true);
            Preview.Until(() => output.ToString().Contains("MOBILE-PREVIEW-RECREATED"));
            // Exactly two non-empty lines are expected, the terminate line first and then the
            // recreate line with restored=True.
            Assert.Equal(["MOBILE-PREVIEW-TERMINATE", "MOBILE-PREVIEW-RECREATED restored=True"], output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(1, next.Find<TabControl>().SelectedIndex);
            Assert.Equal("This is the second tab", next.Find<MobileLabelView>().Text);
        }
        finally { Console.SetOut(standard); }
    }

    /// <summary>
    /// The first 8 bytes are read as a big-endian revision; bytes 8 to 15 are not read, and the
    /// JSON record is parsed from offset 16.
    /// </summary>
    private static (long Revision, JsonElement Record) ReadRecord(string path)
    {
        // The store's revision header, then the checkpoint service's own revision-framed record.
        var bytes = File.ReadAllBytes(path);
        return (BinaryPrimitives.ReadInt64BigEndian(bytes), JsonDocument.Parse(bytes.AsMemory(16)).RootElement);
    }
}
