/*
 * Builds the Mobile Preview window's menus and a side navigation bar for previewed pages.
 * MobilePreviewMenus creates one NativeMenu tree. On native hosts that tree is attached to the
 * window; otherwise it is mirrored into an Avalonia Menu docked above the window's existing
 * content, with matching key bindings. Device actions are sent to the request callback as
 * MobilePreviewCommand values, and Update later reflects a scenario back into check marks, headers
 * and the device list. MobilePreviewNavigationChrome places page content beside a vertical bar,
 * forwards back and tab presses through the async Request delegate, and drops further presses
 * while one is pending.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Telsaren.Mobile.Layout;

#pragma warning disable TELSAREN0003 // Mobile Preview is a production Avalonia host facade.

namespace Telsaren.StdLib.Mobile;

/// <summary>Visible Mobile Preview menus over the same consumer input path as toolbar clicks.</summary>
internal sealed class MobilePreviewMenus
{
    /// <summary>
    /// Used both as the application Name and as the heading text in the About dialog.
    /// </summary>
    internal const string ApplicationName = "Mobile Preview";

    /// <summary>
    /// When null, every device command is built disabled, including those that RebuildDevices
    /// creates later.
    /// </summary>
    private readonly Action<MobilePreviewCommand>? _request;
    /// <summary>
    /// Submenu of Select Device; its items are replaced whenever the scenario's device list
    /// changes.
    /// </summary>
    private readonly NativeMenu _deviceChoices = new();
    private readonly NativeMenuItem _selectDevice, _keyboard, _appearance;
    /// <summary>
    /// Portable mirrors are set only in non-native mode and stay null otherwise, so Update and
    /// RebuildDevices skip them.
    /// </summary>
    private MenuItem? _portableSelectDevice, _portableKeyboard, _portableAppearance;
    /// <summary>
    /// The device list last rendered, compared with SequenceEqual so that Update rebuilds the menus
    /// only when the list actually changes.
    /// </summary>
    private IReadOnlyList<MobilePreviewDevice> _listedDevices = [];
    /// <summary>
    /// Keyed by preset id, so a device list with duplicate ids makes Dictionary.Add throw during a
    /// rebuild.
    /// </summary>
    private readonly Dictionary<string, NativeMenuItem> _nativeDevices = [];
    private readonly Dictionary<string, MenuItem> _portableDevices = [];
    /// <summary>The native/global or portable contextual menu presented by the host.</summary>
    internal NativeMenu Menu { get; }

    /// <summary>Gives the native menu bar an application/service context independent of the preview window.</summary>
    internal static MobileBootApplication CreateApplication()
    {
        var app = new MobileBootApplication { Name = ApplicationName };
        var about = new NativeMenuItem("About Mobile Preview");
        about.Click += (_, _) =>
        {
            // The dialog needs an owner window, so without a classic desktop lifetime that has a
            // main window the click does nothing.
            if (app.ApplicationLifetime is not global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime { MainWindow: { } owner })
                return;
            var ok = new Button { Content = "OK", HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Right };
            var dialog = new Window
            {
                Title = "About Mobile Preview",
                Width = 350,
                Height = 160,
                CanResize = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new StackPanel
                {
                    Margin = new global::Avalonia.Thickness(20),
                    Spacing = 16,
                    Children =
                    {
                        new TextBlock { Text = ApplicationName, FontSize = 20 },
                        new TextBlock { Text = "Run and debug Mobile apps with Telsaren Studio." },
                        ok,
                    },
                },
            };
            // Wired after the dialog exists because the lambda captures the dialog variable.
            ok.Click += (_, _) => dialog.Close();
            // The task returned by ShowDialog is not awaited, so the click handler returns
            // immediately.
            dialog.ShowDialog(owner);
        };
        NativeMenu.SetMenu(app, new NativeMenu { about });
        return app;
    }

    /// <summary>Native Mac menus or the ordinary Linux/Windows top-bar equivalent.</summary>
    internal MobilePreviewMenus(
        Window window,
        Action<MobilePreviewCommand>? request,
        bool native,
        MobilePreviewLifecycle? lifecycle = null)
    {
        _request = request;
        // Meta (Cmd) for native Mac-style menus and Control otherwise; every shortcut below uses
        // this modifier.
        var command = native ? KeyModifiers.Meta : KeyModifiers.Control;
        // Has no command of its own; RebuildDevices fills its submenu with one item per device.
        _selectDevice = new NativeMenuItem("Select Device") { Menu = _deviceChoices, IsEnabled = request != null };
        // Not kept in a field because Update never changes it.
        var rotate = Item("Rotate Device", () => request?.Invoke(MobilePreviewCommand.Rotate), new KeyGesture(Key.Right, command), request != null);
        _keyboard = Item("Show Keyboard", () => request?.Invoke(MobilePreviewCommand.ToggleKeyboard), new KeyGesture(Key.K, command), request != null);
        _appearance = Item("Dark Appearance", () => request?.Invoke(MobilePreviewCommand.ToggleAppearance), new KeyGesture(Key.L, command), request != null);
        // CheckBox toggling lets Update show dark mode through IsChecked.
        _appearance.ToggleType = MenuItemToggleType.CheckBox;

        Menu = new NativeMenu
        {
            new NativeMenuItem("Device")
            {
                Menu = new NativeMenu { _selectDevice, rotate, _keyboard, _appearance },
            },
            new NativeMenuItem("Window")
            {
                Menu = new NativeMenu
                {
                    Item("Minimise", () => window.WindowState = WindowState.Minimized, new KeyGesture(Key.M, command)),
                    Item("Close", window.Close, new KeyGesture(Key.W, command)),
                },
            },
        };
        // Inserted at index 1 so it appears between the Device and Window menus.
        if (lifecycle != null)
            Menu.Items.Insert(1, new NativeMenuItem("Lifecycle Simulation")
            {
                Menu = new NativeMenu
                {
                    Item("Deactivate App", () => lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.Inactive)),
                    Item("Background App", () => lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.Background)),
                    Item("Foreground App (Inactive)", () => lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.Inactive)),
                    Item("Activate App", () => lifecycle.SetSimulation(MobilePreviewLifecycle.Simulation.FollowWindow)),
                },
            });
        if (native) NativeMenu.SetMenu(window, Menu);
        else
        {
            var top = new Menu { Items = { new MenuItem { Header = "File",
                Items = { new MenuItem { Header = "Quit Mobile Preview", Command = new MenuCommand(window.Close, true) } } } } };
            // Walks two levels of the native tree, and each portable item reuses the native item's
            // ICommand so both menu paths run the same action.
            foreach (var group in Menu.Items.OfType<NativeMenuItem>())
            {
                var parent = new MenuItem { Header = group.Header! };
                foreach (var child in group.Menu!.Items.OfType<NativeMenuItem>())
                {
                    var portableItem = new MenuItem { Header = child.Header!, Command = child.Command, InputGesture = child.Gesture };
                    // Only the Select Device copy is remembered, so RebuildDevices can hang device
                    // items under it.
                    if (ReferenceEquals(child, _selectDevice)) { portableItem.IsEnabled = request != null; _portableSelectDevice = portableItem; }
                    if (ReferenceEquals(child, _keyboard)) _portableKeyboard = portableItem;
                    if (ReferenceEquals(child, _appearance)) { portableItem.ToggleType = MenuItemToggleType.CheckBox; _portableAppearance = portableItem; }
                    parent.Items.Add(portableItem);
                    // A MenuItem's InputGesture is only displayed, so a window KeyBinding is what
                    // makes the shortcut actually fire.
                    if (child.Gesture != null) window.KeyBindings.Add(new KeyBinding { Gesture = child.Gesture, Command = child.Command });
                }
                top.Items.Add(parent);
            }
            var content = window.Content as Control;
            // A control can have only one parent, so the content is detached before being re-added
            // under the DockPanel.
            window.Content = null;
            DockPanel.SetDock(top, Dock.Top);
            // The DockPanel's last child fills the space below the top-docked menu bar.
            window.Content = new DockPanel { Children = { top, content! } };
        }
    }

    internal void Update(MobilePreviewScenario scenario)
    {
        // A null Devices list counts as empty. When the list is unchanged, only the check marks
        // below are refreshed, and a rebuild always runs before them so new items get the right
        // state.
        if (!_listedDevices.SequenceEqual(scenario.Devices ?? [])) RebuildDevices(scenario.Devices ?? []);
        foreach (var (id, item) in _nativeDevices) item.IsChecked = id == scenario.DevicePresetId;
        foreach (var (id, item) in _portableDevices) item.IsChecked = id == scenario.DevicePresetId;
        // The header names the action: with no keyboard shown (None), it offers "Show Keyboard".
        var keyboardHeader = scenario.Environment.Keyboard.Classification == MobileKeyboardClassification.None ? "Show Keyboard" : "Hide Keyboard";
        _keyboard.Header = keyboardHeader;
        if (_portableKeyboard != null) _portableKeyboard.Header = keyboardHeader;
        _appearance.IsChecked = scenario.IsDarkMode;
        if (_portableAppearance != null) _portableAppearance.IsChecked = scenario.IsDarkMode;
    }

    private void RebuildDevices(IReadOnlyList<MobilePreviewDevice> devices)
    {
        // Copied so that the comparison in Update runs against the list as it was rendered.
        _listedDevices = devices.ToArray();
        _deviceChoices.Items.Clear();
        _portableSelectDevice?.Items.Clear();
        _nativeDevices.Clear();
        _portableDevices.Clear();
        foreach (var device in devices)
        {
            // Copied into a local so each lambda captures its own preset id.
            var id = device.PresetId;
            // One command is shared by the native item and its portable twin.
            var command = new MenuCommand(() => _request?.Invoke(MobilePreviewCommand.SelectDevice(id)), _request != null);
            var item = new NativeMenuItem(device.DisplayName) { Command = command, ToggleType = MenuItemToggleType.Radio };
            _deviceChoices.Items.Add(item);
            _nativeDevices.Add(id, item);
            if (_portableSelectDevice != null)
            {
                var portable = new MenuItem
                {
                    Header = device.DisplayName,
                    Command = command,
                    ToggleType = MenuItemToggleType.Radio,
                    GroupName = "PreviewDevices",
                };
                _portableSelectDevice.Items.Add(portable);
                _portableDevices.Add(id, portable);
            }
        }
    }

    /// <summary>
    /// The enabled flag both greys out the item and fixes what its command's CanExecute returns.
    /// </summary>
    private static NativeMenuItem Item(string header, Action execute, KeyGesture? gesture = null, bool enabled = true)
        => new(header) { Command = new MenuCommand(execute, enabled), Gesture = gesture, IsEnabled = enabled };

    /// <summary>
    /// CanExecute is fixed at construction, so CanExecuteChanged is never raised and its accessors
    /// are empty.
    /// </summary>
    private sealed class MenuCommand(Action execute, bool enabled) : System.Windows.Input.ICommand
    {
        public bool CanExecute(object? parameter) => enabled;
        /// <summary>
        /// Rechecked here so a key binding cannot run a command that was built disabled.
        /// </summary>
        public void Execute(object? parameter) { if (enabled) execute(); }
        public event EventHandler? CanExecuteChanged { add { } remove { } }
    }
}

/// <summary>Temporary Avalonia tab/title surface presented only for a page declared as a MobileForm MainPage.</summary>
internal sealed class MobilePreviewNavigationChrome : IMobileNavigationChrome, IDisposable
{
    /// <summary>
    /// Passed unchanged to the bar on every Present.
    /// </summary>
    private readonly bool _outerDisplay, _landscape;
    private readonly Grid _layout = new();
    private readonly ContentControl _content = new();
    private readonly MobilePreviewVerticalBar _bar = new();
    private MobileNavigationSnapshot? _snapshot;
    /// <summary>
    /// _enabled is the host's interaction switch and _pending marks a request in flight; the bar is
    /// enabled only when the first is true and the second is false.
    /// </summary>
    private bool _enabled = true;
    private bool _pending, _disposed;

    public Page Root { get; }
    public Func<MobileNavigationKind, int, MobileNavigationRoute, Task<bool>>? Request { get; set; }

    internal MobilePreviewNavigationChrome(
        MobileNavigationBarPlacement placement,
        bool outerDisplay = false,
        bool landscape = false)
    {
        // The bar gets a fixed 84-unit column on the placement side. For example, Left gives
        // "84,*", with the bar in column 0 and content in column 1.
        _layout.ColumnDefinitions = new ColumnDefinitions(
            placement == MobileNavigationBarPlacement.Left ? "84,*" : "*,84");
        Grid.SetColumn(_content, placement == MobileNavigationBarPlacement.Left ? 1 : 0);
        Grid.SetColumn(_bar, placement == MobileNavigationBarPlacement.Left ? 0 : 1);
        _outerDisplay = outerDisplay;
        _landscape = landscape;
        // Back is always sent as a Pop with index 0 through the AppBar route.
        _bar.BackRequested = () => Send(MobileNavigationKind.Pop, 0, MobileNavigationRoute.AppBar);
        _bar.TabRequested = index => Send(MobileNavigationKind.TabSwitch, index, MobileNavigationRoute.TabPointer);
        _layout.Children.Add(_content);
        _layout.Children.Add(_bar);
        // The preview's tab order and back/title-control placement are part of
        // the fixed LTR mobile visual contract. Keep this true-preview host
        // independent from whichever culture the developer machine uses.
        _layout.FlowDirection = global::Avalonia.Media.FlowDirection.LeftToRight;
        Root = new ContentPage { Content = _layout, Background = global::Avalonia.Media.Brushes.Transparent };
    }

    public void Present(
        MobileNavigationSnapshot snapshot,
        Func<Guid, MobileFormContentHost?> form)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        _snapshot = snapshot;
        // Assumes SelectedIndex is a valid index into Stacks and that the selected stack is not
        // empty, since its top page is read with [^1].
        var stack = snapshot.Stacks[snapshot.SelectedIndex];
        // The form lookup may return null, which leaves the content area empty.
        _content.Content = form(stack.Pages[^1].InstanceId);
        _bar.Present(snapshot, _outerDisplay, _landscape);
    }

    /// <summary>
    /// Being async void, Send cannot be awaited by the bar's callbacks, and the finally block
    /// restores the bar even if Request throws.
    /// </summary>
    private async void Send(MobileNavigationKind kind, int index, MobileNavigationRoute route)
    {
        // Drops presses that arrive after disposal, while interaction is off or while a request is
        // pending. A tap on the tab that is already selected (index 2 with SelectedIndex 2) is
        // dropped as well.
        if (_disposed || !_enabled || _pending || Request == null || _snapshot == null
            || kind == MobileNavigationKind.TabSwitch && index == _snapshot.SelectedIndex)
            return;
        // Set before the await, so taps made while the request runs are dropped.
        _pending = true;
        _bar.IsEnabled = false;
        try
        {
            await Request(kind, index, route);
        }
        finally
        {
            _pending = false;
            // Uses the current _enabled, which SetInteraction may have changed during the await,
            // and skips the bar once the chrome is disposed.
            if (!_disposed) _bar.IsEnabled = _enabled;
        }
    }

    /// <summary>
    /// Only the top page of the selected stack counts as visible.
    /// </summary>
    public bool IsPageVisible(Guid pageId)
        => !_disposed && _snapshot is { } s
            && s.Stacks[s.SelectedIndex].Pages[^1].InstanceId == pageId;

    public void SetInteraction(bool enabled)
    {
        _enabled = enabled;
        // While a request is pending the bar stays disabled; Send's finally applies the new value
        // when the request ends.
        _bar.IsEnabled = enabled && !_pending;
    }

    /// <summary>Releases the native callbacks while its runtime form remains owned by the live artifact.</summary>
    public void Dispose()
    {
        // Set first so that a pending Send's finally no longer touches the bar.
        _disposed = true;
        Request = null;
        _content.Content = null;
        _snapshot = null;
        _bar.BackRequested = null;
        _bar.TabRequested = null;
        _bar.Children.Clear();
    }
}
