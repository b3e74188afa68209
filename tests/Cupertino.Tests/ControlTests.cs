/*
 * Headless Avalonia tests that place Cupertino controls in a shown window and drive them through
 * property setters, simulated key input and raised Click events, then check the events and state
 * they expose. Template parts such as PART_Field and PART_CancelButton are looked up by name in
 * the visual tree, so each window is shown before the lookup. Where a result comes from queued
 * dispatcher work, Dispatcher.UIThread.RunJobs runs that work before the assertion.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Cupertino.Controls;
using Xunit;

namespace Cupertino.Tests;

public class ControlTests
{
    [AvaloniaFact]
    public void Pickers_and_search_view_raise_their_change_and_submit_events()
    {
        var date = new CupertinoDatePicker();
        var time = new CupertinoTimePicker();
        var search = new CupertinoSearchView();
        var window = new Window { Content = new StackPanel { Children = { date, time, search } } };
        window.Show();
        int dates = 0, times = 0, submits = 0;
        date.SelectedDateChanged += (_, _) => dates++;
        time.SelectedTimeChanged += (_, _) => times++;
        search.SearchSubmitted += (_, _) => submits++;

        date.SelectedDate = new DateTimeOffset(2026, 12, 13, 0, 0, 0, TimeSpan.Zero);
        time.SelectedTime = new TimeSpan(9, 30, 0);
        Assert.True(date.GetVisualDescendants().Any());
        // Setting each value once raises its change event exactly once, so both counters read 1.
        Assert.Equal((1, 1), (dates, times));

        var field = search.GetVisualDescendants().OfType<TextBox>().Single(t => t.Name == "PART_Field");
        // Key text input from the window goes to the focused element, so the field must have focus
        // before "tea" is typed.
        field.Focus();
        window.KeyTextInput("tea");
        Assert.Equal("tea", search.Text);
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        Assert.Equal(1, submits);
        var cancel = search.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_CancelButton");
        // After "tea" has been typed, the cancel button is visible, and clicking it empties the
        // field.
        Assert.True(cancel.IsVisible);
        cancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal("", field.Text);
    }

    [AvaloniaFact]
    public void Popover_opens_and_closes_on_its_anchor()
    {
        var anchor = new Button { Content = "Swatch" };
        var window = new Window { Content = anchor };
        window.Show();
        var closed = 0;
        CupertinoPopover.Show(anchor, new ContentControl { Content = "Body" }, 4, () => closed++);
        Assert.True(CupertinoPopover.IsOpen(anchor));
        CupertinoPopover.Close(anchor);
        // The close is only seen once the queued dispatcher jobs have run, and the callback has
        // then run once.
        Dispatcher.UIThread.RunJobs();
        Assert.False(CupertinoPopover.IsOpen(anchor));
        Assert.Equal(1, closed);
    }

    [AvaloniaFact]
    public void Dialog_shows_title_and_message_and_completes_when_dismissed()
    {
        var owner = new Window();
        owner.Show();
        // The task is not awaited, so the test can inspect the dialog while it is still open.
        Task shown = Dialog.ShowAsync(owner, "Saved", "The file was saved.");
        var dialog = Assert.Single(owner.OwnedWindows);
        var texts = dialog.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToArray();
        Assert.Contains("Saved", texts);
        Assert.Contains("The file was saved.", texts);
        Assert.False(shown.IsCompleted);
        // The dialog's single button dismisses it, and the task completes once the queued jobs
        // have run.
        dialog.GetVisualDescendants().OfType<Button>().Single().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
        Assert.True(shown.IsCompleted);
    }
}
