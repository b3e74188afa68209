/*
 * Drives the gallery sample in a headless Avalonia window and checks each binding in both
 * directions: what the app's image puts on the native controls, and what edits on those controls
 * write back into the app's properties, read through the VM. Most tests boot a gallery, pick a tab
 * through the app's Select navigation, change controls or send keys and pointer input, then call
 * Wait on an already completed task so queued UI and VM work runs before the asserts. One plain
 * xUnit test drives the input router directly, with a hand-moved clock and a captured timer queue.
 * The last test covers the text limit: surrogate pairs, edits that overflow it, and negative
 * limits.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Telsaren.VM;
using Xunit;

namespace Telsaren.StdLib.Mobile.Tests;

// Every control type and page form of the gallery sample, booted from MobileBootApplication.
public class GalleryTests
{
    [AvaloniaFact]
    public void TextControlsShowTheImagesTextTakeTypingAndKeepTheLimit()
    {
        // Boots at the default window size; the page-forms test also boots at 1000 × 700 to get
        // the wide layout.
        var gallery = GalleryBoot.Start();
        Assert.Equal("Every text control", gallery.View<MobileLabelView>().Text);
        var name = gallery.View<MobileTextFieldView>();
        Assert.Equal(("Ada Lovelace", "Notes span\nseveral lines.", "engines"),
            (name.Text, gallery.View<MobileTextAreaView>().Text, gallery.View<MobileSearchFieldView>().Text));

        var notes = gallery.View<MobileTextAreaView>();
        notes.Focus();
        // With the caret at the end, the typed text is appended rather than inserted at the start.
        notes.CaretIndex = notes.Text!.Length;
        gallery.Window.KeyTextInput(" More.");
        // Waiting on a task that is already done lets the pending UI and VM work run, so the
        // app-side read that follows sees the edit.
        gallery.Wait(Task.CompletedTask);
        // Property reads the app's own value, so this proves the typing reached the Notes property
        // and not just the control.
        Assert.Equal("Notes span\nseveral lines. More.", gallery.Property("Notes", "Text").AsString);

        // MaximumCharactersAllowed is 12 and the field already holds 12: typing at the end, in the
        // middle, or pasting leaves the screen showing what the field holds, with the caret in place.
        var shown = name.GetVisualDescendants().OfType<TextPresenter>().Single();
        name.Focus();
        // Index 12 is the end of the 12-character text, the one place where typing could only make
        // the text longer.
        name.CaretIndex = 12;
        // Each key is a separate input, so each of the three insertions meets a field that is
        // already full.
        foreach (var key in "XYZ") gallery.Window.KeyTextInput(key.ToString());
        gallery.Wait(Task.CompletedTask);
        // None of the three characters lands, and the caret stays at 12.
        Assert.Equal(("Ada Lovelace", 12), (shown.Text, shown.CaretIndex));
        // Home moves the caret to 0; a Q typed there is refused too, and the caret stays at 0.
        gallery.Window.KeyPressQwerty(PhysicalKey.Home, RawInputModifiers.None);
        gallery.Window.KeyTextInput("Q");
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(("Ada Lovelace", 0), (shown.Text, shown.CaretIndex));
        (name.SelectionStart, name.SelectionEnd) = (3, 4);
        // The clipboard is written asynchronously, so this waits for it to be filled before Ctrl+V
        // reads it.
        gallery.Wait(TopLevel.GetTopLevel(name)!.Clipboard!.SetTextAsync("-+-+"));
        gallery.Window.KeyPressQwerty(PhysicalKey.V, RawInputModifiers.Control);
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(("Ada-Lovelace", "Ada-Lovelace", 4), (gallery.Property("Name", "Text").AsString, shown.Text, shown.CaretIndex));
    }

    [AvaloniaFact]
    public void ValueControlsShowTheImagesValuesAndHandChangesToTheApp()
    {
        var gallery = GalleryBoot.Start();
        // Runs the app's Select navigation with the argument 1, the tab that holds the value
        // controls.
        gallery.Navigate("Select", _ => [Value.Int(1)], tabs: true);
        var (wifi, volume, date, time, tint) = (gallery.View<MobileToggleSwitchView>(), gallery.View<MobileSliderView>(),
            gallery.View<MobileDatePickerView>(), gallery.View<MobileTimePickerView>(), gallery.View<MobileColourPickerView>());
        // The colour is compared as a packed ARGB value, and the date only by its Date part.
        Assert.Equal((true, 30d, 65d, new DateTime(2026, 12, 13), new TimeSpan(7, 30, 0), 0xFF3366CCu),
            (wifi.IsChecked, volume.Value, gallery.View<MobileProgressBarView>().Value, date.SelectedDate!.Value.Date, time.SelectedTime, tint.Color.ToUInt32()));

        // All five controls are changed from code, as a user edit would change them, and a single
        // Wait then settles every change.
        wifi.IsChecked = false;
        volume.Value = 80;
        date.SelectedDate = new DateTime(2027, 1, 2);
        time.SelectedTime = new TimeSpan(21, 15, 0);
        tint.Color = Avalonia.Media.Color.FromUInt32(0xFF00AA00);
        gallery.Wait(Task.CompletedTask);
        // App-side values come back as strings, so a boolean reads "False" and the colour reads
        // with an "&h" prefix; the date and time properties are both date-times, compared by Date
        // and TimeOfDay.
        Assert.Equal(("False", "80", new DateTime(2027, 1, 2), new TimeSpan(21, 15, 0), "&hFF00AA00"),
            (gallery.Property("Wifi", "Checked").ToString(), gallery.Property("Volume", "Value").ToString(), gallery.Property("Day", "SelectedDate").AsDateTime.Date,
             gallery.Property("Alarm", "SelectedTime").AsDateTime.TimeOfDay, gallery.Property("Tint", "SelectedColour").ToString()));
        // And the app's own write reaches the screen.
        gallery.Set("Volume", "Value", Value.Dbl(55));
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(55d, volume.Value);
    }

    [AvaloniaFact]
    public void ColourFlyoutDrawsItsSpectrumSlidersAndAGridThatWrapsInsideIt()
    {
        var gallery = GalleryBoot.Start();
        gallery.Navigate("Select", _ => [Value.Int(1)], tabs: true);
        var tint = gallery.View<MobileColourPickerView>();
        // Palette 0, the default, is assigned too.
        Assert.IsType<TelsarenStandardColourPalette>(tint.Palette);
        // Raising Click on the swatch button opens the flyout without needing pointer coordinates.
        tint.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_SwatchButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        gallery.Wait(Task.CompletedTask);
        // Single also proves that exactly one flyout opened.
        var flyout = gallery.Views<FlyoutPresenter>().Single();
        var tabs = flyout.GetVisualDescendants().OfType<TabControl>().Single();
        // Spectrum, then Sliders: each part has the colour picker package's template.
        Assert.NotEmpty(flyout.GetVisualDescendants().OfType<ColorSpectrum>().Single().GetVisualChildren());
        // Index 2 is the Sliders tab; the count below keeps only sliders that are visible and
        // whose template produced a Track.
        tabs.SelectedIndex = 2;
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(3, flyout.GetVisualDescendants().OfType<ColorSlider>().Count(slider => slider.IsEffectivelyVisible && slider.GetVisualDescendants().OfType<Track>().Any()));
        // Back to tab 0, where the swatch grid lives.
        tabs.SelectedIndex = 0;
        gallery.Wait(Task.CompletedTask);
        var grid = flyout.GetVisualDescendants().OfType<ListBox>().Single();
        var swatches = grid.GetVisualDescendants().OfType<WrapPanel>().Single();
        // A panel no wider than the flyout but taller than three 38-pixel rows means the swatches
        // wrapped onto more rows instead of running off in one line.
        Assert.True(swatches.Bounds.Width <= flyout.Bounds.Width && swatches.Bounds.Height > 3 * 38, $"the swatches take {swatches.Bounds} in a flyout of {flyout.Bounds}");
        // Choosing swatch 20 must write that swatch's colour into the picker.
        grid.SelectedIndex = 20;
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(grid.SelectedItem, tint.Color);
    }

    [AvaloniaFact]
    public void CollectionsShowTheirItemsAndReportSelectionExpansionAndChoice()
    {
        var gallery = GalleryBoot.Start();
        // The argument 2 selects the tab with the collection controls.
        gallery.Navigate("Select", _ => [Value.Int(2)], tabs: true);
        var (fruit, size, more) = (gallery.View<MobileListBoxView>(), gallery.View<MobilePopupMenuView>(), gallery.View<MobileExpanderView>());
        // Only visible TextBlocks count, so children of a collapsed tree node or of a closed
        // expander are left out.
        string[] Texts(Visual view) => [.. Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(view).OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text ?? "")];
        Assert.Equal(["Apple", "Banana", "Cherry"], Texts(fruit));
        Assert.Equal(["Documents", "Pictures"], Texts(gallery.View<MobileTreeViewView>()));
        // The menu's rows are read as row snapshots from Items, not from the visual tree.
        Assert.Equal(["Small", "Medium", "Large"], size.Items.Cast<MobileListRowSnapshot>().Select(row => row.Text));

        fruit.SelectedIndex = 1;
        size.SelectedIndex = 2;
        more.IsExpanded = true;
        // Expands the first tree node from the native side; the assert below expects its two
        // children listed between the roots.
        Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(gallery.View<MobileTreeViewView>()).OfType<TreeViewItem>().First().IsExpanded = true;
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(["Documents", "Letters", "Invoices", "Pictures"], Texts(gallery.View<MobileTreeViewView>()));
        Assert.Equal(("1", "Banana", "2", "Large", "True"), (gallery.Property("Fruit", "SelectedRowIndex").ToString(), gallery.Property("Fruit", "SelectedRowText").ToString(),
            gallery.Property("Size", "SelectedRowIndex").ToString(), gallery.Property("Size", "SelectedRowText").ToString(), gallery.Property("More", "Expanded").ToString()));
        // OnVm runs on the VM with the current page, so this checks that the native expansion
        // reached the app's node object.
        Assert.True(gallery.OnVm((vm, page) => vm.InvokeByName(page.GetField("Folders"), "RootNodeAt", [Value.Int(0)]).AsObject.GetProperty("IsExpanded").AsBool));
        var body = gallery.Views<MobileLabelView>().Single(label => label.Text == "Inside the expander");
        // A body with height and at least 44 pixels below the expander's top was really laid out
        // under the header.
        Assert.True(body.Bounds.Height > 0 && body.Bounds.Top >= more.Bounds.Top + 44, $"the opened expander's body is {body.Bounds} under {more.Bounds}");

        more.IsExpanded = false;
        gallery.Wait(Task.CompletedTask);
        Assert.Equal("False", gallery.Property("More", "Expanded").ToString());

        // The app's edits: removing a row above the selection keeps Banana selected. A root folds
        // by script, a child added to a shown node is shown and can be selected, and removing the
        // selected child takes it off the screen.
        gallery.OnVm((vm, page) => vm.InvokeByName(page.GetField("Fruit"), "RemoveRow", [Value.Int(0)]));
        Assert.Equal(("0", "Banana"), (gallery.Property("Fruit", "SelectedRowIndex").ToString(), gallery.Property("Fruit", "SelectedRowText").ToString()));
        // Clearing the menu's rows writes the selection -1 with a revision; the menu reports it
        // even though its rebuild already cleared the selection.
        var echoes = new List<long?>();
        // Collects the revision of each selection report; a non-null revision marks a report that
        // came from the app's write.
        size.SelectionObserved += (_, _, revision) => echoes.Add(revision);
        gallery.OnVm((vm, page) => vm.InvokeByName(page.GetField("Size"), "RemoveAllRows", []));
        gallery.Wait(Task.CompletedTask);
        Assert.Contains(echoes, revision => revision is not null);
        var tree = gallery.View<MobileTreeViewView>();
        // All four tree edits run in one VM call, so one Wait applies them together.
        gallery.OnVm((vm, page) =>
        {
            var folders = page.GetField("Folders");
            // Folding the first root hides its two children, leaving Documents, Pictures and the
            // new Receipts.
            vm.Set("TreeViewNode", "IsExpanded", vm.InvokeByName(folders, "RootNodeAt", [Value.Int(0)]), Value.Bool(false));
            var pictures = vm.InvokeByName(folders, "RootNodeAt", [Value.Int(1)]);
            var receipts = vm.InvokeByName(pictures, "AddNode", [Value.Str("Receipts")]);
            vm.Set("TreeViewNode", "IsExpanded", pictures, Value.Bool(true));
            vm.Set("TreeView", "SelectedNode", folders, receipts);
            return pictures;
        });
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(["Documents", "Pictures", "Receipts"], Texts(tree));
        // The native tree's SelectedItem shows that the script's SelectedNode write reached the
        // screen.
        Assert.Equal("Receipts", (tree.NativeTree.SelectedItem as MobileTreeViewItem)?.Text);
        // Removes child 0 of the second root, which is the Receipts node added above.
        gallery.OnVm((vm, page) => vm.InvokeByName(vm.InvokeByName(page.GetField("Folders"), "RootNodeAt", [Value.Int(1)]), "RemoveNode", [Value.Int(0)]));
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(["Documents", "Pictures"], Texts(tree));
    }

    [AvaloniaFact]
    public void MediaShowsThePictureResourceSizesTheCanvasAndRendersMarkdownWhoseLinksReachTheApp()
    {
        var gallery = GalleryBoot.Start();
        gallery.Navigate("Select", _ => [Value.Int(3)], tabs: true);
        // Handle returns a list that collects the argument of each LinkPressed event.
        var links = gallery.Handle("Notes", "MarkdownViewer", "LinkPressed");
        Assert.Equal(new Size(160, 96), gallery.View<MobileImageViewerView>().Source!.Size);
        var canvas = gallery.View<MobileCanvasView>();
        // The canvas is 120 high, and the app's Width property equals the width the layout gave
        // it.
        Assert.Equal((120d, canvas.Bounds.Width), (canvas.Bounds.Height, gallery.Property("Sketch", "Width").AsDouble));

        // Maps each TextBlock to its text, read from its Inlines when it has any and from Text
        // otherwise.
        var blocks = Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(gallery.View<MobileMarkdownViewerView>()).OfType<TextBlock>().ToDictionary(block => block, block => block.Inlines is { Count: > 0 } inlines ? inlines.Text : block.Text);
        // The heading is told apart from body text by a font size above 20.
        Assert.Contains(blocks, block => block.Value == "Gallery" && block.Key.FontSize > 20);
        Assert.Contains(blocks, block => block.Value == "let code = 1");
        Assert.Equal(2, blocks.Count(block => block.Value == "•"));
        var link = blocks.Single(block => block.Value == "a link").Key;
        // Clicks at the point of character 3 inside the link's text block, so the press lands on
        // the link run itself.
        gallery.Click(gallery.Centre(link, link.TextLayout.HitTestTextPosition(3).Center));
        gallery.Wait(Task.CompletedTask);
        Assert.Equal(["https://example.com/gallery"], links);
    }

    [AvaloniaFact]
    public void PageFormsShowLargeTitleToolbarSectionsFooterRowAndTwoColumns()
    {
        var gallery = GalleryBoot.Start();
        // The large title shows the tab's name in a font of at least 30.
        Assert.Contains(gallery.Views<TextBlock>(), block => block.Text == "Text" && block.FontSize >= 30);
        // With a null source, Handle listens on the page for toolbar presses and collects each
        // action's name.
        var pressed = gallery.Handle(null, "MobilePage", "ToolbarActionPressed");
        // The toolbar button is found by its automation name.
        var sync = gallery.Views<Button>().Single(button => Avalonia.Automation.AutomationProperties.GetName(button) == "Sync");
        gallery.Click(gallery.Centre(sync));
        Assert.Equal(["Sync"], pressed);

        gallery.Navigate("Select", _ => [Value.Int(1)], tabs: true);
        // Top gives a view's top edge in window coordinates, so views in different containers can
        // be compared.
        double Top(Visual view) => gallery.Centre(view, new Point(0, 0)).Y;
        // Sorted by position, so index 0 is the upper section.
        var sections = gallery.Views<MobileSectionView>().OrderBy(Top).ToList();
        Assert.Equal(["Settings|Switch, slider and progress.", "Moments|A date, a time and a colour."], sections.Select(section => section.Text.Header + "|" + section.Text.Footer));
        var footers = sections.Select(section => section.Children.OfType<TextBlock>().Last()).ToList();
        // Each section's footer sits below the last control of that section.
        Assert.True(Top(footers[0]) > Top(gallery.View<MobileProgressBarView>()) && Top(footers[1]) > Top(gallery.View<MobileColourPickerView>()));
        // The footer row (Save) sits at the bottom of the form, below every section, whatever the content scrolls.
        var save = gallery.Views<MobileButtonView>().Single(button => button.Content as string == "Save");
        var form = gallery.View<MobileFormContentHost>();
        // The bottom of Save lies within 24 pixels above the bottom of the form host.
        Assert.InRange(Top(form) + form.Bounds.Height - (Top(save) + save.Bounds.Height), 0, 24);
        Assert.True(Top(save) > Top(footers[1]) + footers[1].Bounds.Height);

        // At 1000 × 700, the media tab lays out in two columns; the notes must start at or right
        // of the photo's right edge.
        var wide = GalleryBoot.Start(1000, 700);
        wide.Navigate("Select", _ => [Value.Int(3)], tabs: true);
        var (photo, notes) = (wide.View<MobileImageViewerView>(), wide.View<MobileMarkdownViewerView>());
        Assert.True(wide.Centre(notes, new Point(0, 0)).X >= wide.Centre(photo, new Point(photo.Bounds.Width, 0)).X);
    }

    [AvaloniaFact]
    public void BackButtonAndBackSwipeReturnFromAPushedPage()
    {
        var gallery = GalleryBoot.Start();
        // Builds the details page through the shared CreateDetailsPage method of the global Pages
        // and pushes it.
        void Push() => gallery.Navigate("Push", vm =>
        {
            vm.TryGetGlobal("Pages", out var pages);
            pages.AsClass.TryGetSharedMethodByArityRange("CreateDetailsPage", 0, out var create);
            return [vm.InvokeMethod(create, pages, [])];
        });
        // The class name of the page the app reports as current.
        string Current() => gallery.OnVm((_, page) => page.Class.Name);

        Push();
        Assert.Equal("DetailsPage", Current());
        Assert.Contains(gallery.Views<MobileLabelView>(), label => label.Text == "Pushed onto the stack");
        // The back button is the one whose text starts with the single left-pointing angle
        // quotation mark.
        gallery.Click(gallery.Centre(gallery.Views<Button>().Single(button => button.Content is string text && text.StartsWith('\u2039'))));
        gallery.Presented();
        Assert.Equal("TextPage", Current());

        Push();
        // An edge swipe: press at x = 2, halfway down, then move right in 10-pixel steps to 300
        // with the button held, then release.
        var y = gallery.Window.Bounds.Height / 2;
        gallery.Window.MouseDown(new Point(2, y), MouseButton.Left);
        for (var x = 10; x <= 300; x += 10) gallery.Window.MouseMove(new Point(x, y), RawInputModifiers.LeftMouseButton);
        gallery.Window.MouseUp(new Point(300, y), MouseButton.Left);
        gallery.Presented();
        Assert.Equal("TextPage", Current());
        Assert.DoesNotContain(gallery.Views<MobileLabelView>(), label => label.Text == "Pushed onto the stack");
    }

    // The timer that ends a held press may fire before the router's clock reaches the due time.
    [Fact]
    public void AHeldPressBecomesALongPressEvenWhenItsTimerFiresEarly()
    {
        // The router's clock; the test moves it by hand.
        long now = 1000;
        var due = new List<Action>();
        // Each timer the router asks for is queued in due instead of being armed, and Stream.Null
        // is returned as its handle; the delay argument is ignored.
        var router = new MobileInputRouter(Telsaren.Mobile.Layout.MobileInteractionMetrics.IosBaseline, () => now, (action, _) => { due.Add(action); return Stream.Null; });
        var target = new MobileInputTarget(Guid.NewGuid(), Guid.NewGuid(), MobileInputSourceKind.Button, true, false, () => new MobileBindingToken(1, 1));
        router.RegisterTarget(target);
        var gestures = new List<MobileGestureKind>();
        router.GestureRecognised += gesture => gestures.Add(gesture.Gesture);
        // The press at time 1000 schedules exactly one timer.
        router.Press(1, target.TargetId, new(5, 5), MobileInputKind.Touch, default, true);
        // The first timer runs at 1495, before the press is due, so it must not end the press;
        // instead it must schedule exactly one more timer.
        now += 495;
        var early = due.Single();
        due.Clear();
        early();
        // At 1500 the second timer fires, and exactly one LongPressed gesture is recognised.
        now += 5;
        due.Single()();
        Assert.Equal([MobileGestureKind.LongPressed], gestures);
    }

    [AvaloniaFact]
    public void TextLimitCutsAtCharacterBoundariesKeepsTheTextAroundAnEditAndRefusesNegatives()
    {
        var gallery = GalleryBoot.Start();
        var name = gallery.View<MobileTextFieldView>();
        // The app's text is cut to 12 without splitting the emoji's surrogate pair.
        gallery.Set("Name", "Text", Value.Str("Ada Lovelac\U0001F600!"));
        // The emoji takes two UTF-16 units at indices 11 and 12, so keeping it would need 13. Both
        // halves and the "!" are dropped, leaving 11 characters.
        Assert.Equal(("Ada Lovelac", "Ada Lovelac"), (gallery.Property("Name", "Text").AsString, name.Text));

        // An edit past the limit keeps what was around it and shortens only what it inserted.
        gallery.Set("Name", "Text", Value.Str("Ada"));
        gallery.Wait(Task.CompletedTask);
        name.Focus();
        // The caret sits after "A", so the typed text goes between "A" and "da".
        name.CaretIndex = 1;
        gallery.Window.KeyTextInput("bcdefghijklmno");
        gallery.Wait(Task.CompletedTask);
        // Three characters surround the edit, leaving room for 12 − 3 = 9, so only the first nine
        // typed letters are inserted: "A" + 9 + "da".
        Assert.Equal(("Abcdefghijda", "Abcdefghijda"), (name.Text, gallery.Property("Name", "Text").AsString));

        // Lowering the limit cuts the held text; a negative limit is refused and changes nothing.
        gallery.Set("Name", "MaximumCharactersAllowed", Value.Int(4));
        // Lowering the limit to 4 cuts the 12-character text down to its first four characters.
        Assert.Equal("Abcd", gallery.Property("Name", "Text").AsString);
        var refused = Assert.Throws<RuntimeError>(() => gallery.Set("Name", "MaximumCharactersAllowed", Value.Int(-1)));
        Assert.Contains("zero or a positive number", refused.Message);
        Assert.Equal(4, gallery.Property("Name", "MaximumCharactersAllowed").AsInt);
    }
}
