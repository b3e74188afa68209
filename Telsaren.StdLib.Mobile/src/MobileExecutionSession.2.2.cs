/*
 * Builds the script-visible mobile control library inside the VM. It registers an abstract Control
 * class and sixteen concrete control classes with their events, then constant-only module classes
 * that act as enumerations, then native constructors, properties and methods. Most native members
 * shown here find the object's MobileControlState through State(args[0]), so index 0 is the
 * receiver and later indexes are the script arguments. Value-bearing properties such as Text,
 * Checked, Expanded and Slider Value write through a binding when one is attached, and otherwise
 * store the value and call PostControlState. Integer setters with a fixed range throw Error before
 * touching state. Canvas, tree view, list row and popup menu members are registered by separate
 * helpers called partway through.
 */
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Runs in three phases. First it declares classes and events, then module constants, then
    /// constructors and members. Every later registration names its class by a string that matches
    /// the name given to a TelsarenClass above.
    /// </summary>
    private void RegisterControlRuntime()
    {
        // Hooks the VM's NativeEventHandlersChanged event to this session's
        // OnNativeEventHandlersChanged handler before any class or event below is declared.
        _vm.NativeEventHandlersChanged += OnNativeEventHandlersChanged;
        // Control is marked abstract and never gets a native Constructor. It serves as the base
        // whose three events and whose "Control" members each concrete class takes on through
        // InheritFrom.
        var control = new TelsarenClass("Control")
        {
            IsAbstract = true
        };
        // The three events shared by every control are declared once here rather than on each
        // subclass.
        foreach (string e in new[] { "Opening", "FocusReceived", "FocusLost" })
        {
            control.DeclareEvent(e);
        }
        _vm.RegisterBuiltInClass(control);

        // Each concrete control follows the same steps: create the class, inherit from control,
        // declare its own events, then register it. Names such as TextChanged, ValueChanged and
        // Tapped repeat because each declaration belongs to one class only.
        var button = new TelsarenClass("Button");
        button.InheritFrom(control);
        button.DeclareEvent("Pressed");
        _vm.RegisterBuiltInClass(button);
        var label = new TelsarenClass("Label");
        label.InheritFrom(control);
        label.DeclareEvent("Tapped");
        label.DeclareEvent("LongPressed");
        _vm.RegisterBuiltInClass(label);
        var textField = new TelsarenClass("TextField");
        textField.InheritFrom(control);
        textField.DeclareEvent("TextChanged");
        textField.DeclareEvent("TextCommitted");
        textField.DeclareEvent("ReturnPressed");
        _vm.RegisterBuiltInClass(textField);
        var textArea = new TelsarenClass("TextArea");
        textArea.InheritFrom(control);
        textArea.DeclareEvent("TextChanged");
        textArea.DeclareEvent("TextCommitted");
        _vm.RegisterBuiltInClass(textArea);
        var searchField = new TelsarenClass("SearchField");
        searchField.InheritFrom(control);
        searchField.DeclareEvent("TextChanged");
        searchField.DeclareEvent("Pressed");
        searchField.DeclareEvent("Cleared");
        _vm.RegisterBuiltInClass(searchField);
        var toggle = new TelsarenClass("ToggleSwitch");
        toggle.InheritFrom(control);
        toggle.DeclareEvent("CheckedChanged");
        _vm.RegisterBuiltInClass(toggle);
        var slider = new TelsarenClass("Slider");
        slider.InheritFrom(control);
        slider.DeclareEvent("ValueChanged");
        _vm.RegisterBuiltInClass(slider);
        // ProgressBar declares no events of its own, so it has only the three it inherits from
        // Control.
        var progress = new TelsarenClass("ProgressBar");
        progress.InheritFrom(control);
        _vm.RegisterBuiltInClass(progress);
        var timePicker = new TelsarenClass("TimePicker");
        timePicker.InheritFrom(control);
        timePicker.DeclareEvent("ValueChanged");
        _vm.RegisterBuiltInClass(timePicker);
        var datePicker = new TelsarenClass("DatePicker");
        datePicker.InheritFrom(control);
        datePicker.DeclareEvent("ValueChanged");
        _vm.RegisterBuiltInClass(datePicker);
        var colourPicker = new TelsarenClass("ColourPicker");
        colourPicker.InheritFrom(control);
        colourPicker.DeclareEvent("ColourChanged");
        _vm.RegisterBuiltInClass(colourPicker);
        var listBox = new TelsarenClass("ListBox");
        listBox.InheritFrom(control);
        listBox.DeclareEvent("SelectionChanged");
        listBox.DeclareEvent("RowPressed");
        listBox.DeclareEvent("CompletionPressed");
        listBox.DeclareEvent("DetailPressed");
        listBox.DeclareEvent("RowActionPressed");
        _vm.RegisterBuiltInClass(listBox);
        var expander = new TelsarenClass("Expander");
        expander.InheritFrom(control);
        expander.DeclareEvent("ExpandedChanged");
        _vm.RegisterBuiltInClass(expander);
        var treeView = new TelsarenClass("TreeView");
        treeView.InheritFrom(control);
        treeView.DeclareEvent("SelectionChanged");
        treeView.DeclareEvent("NodeExpanded");
        treeView.DeclareEvent("NodeCollapsed");
        treeView.DeclareEvent("NodePressed");
        _vm.RegisterBuiltInClass(treeView);
        var imageViewer = new TelsarenClass("ImageViewer");
        imageViewer.InheritFrom(control);
        imageViewer.DeclareEvent("Tapped");
        imageViewer.DeclareEvent("LongPressed");
        _vm.RegisterBuiltInClass(imageViewer);
        // Canvas has the widest event set: painting, press and touch input, keys, and scale
        // changes.
        var canvas = new TelsarenClass("Canvas");
        canvas.InheritFrom(control);
        canvas.DeclareEvent("Paint");
        canvas.DeclareEvent("Pressed");
        canvas.DeclareEvent("DoublePressed");
        canvas.DeclareEvent("TouchPressed");
        canvas.DeclareEvent("TouchMoved");
        canvas.DeclareEvent("TouchReleased");
        canvas.DeclareEvent("KeyDown");
        canvas.DeclareEvent("KeyUp");
        canvas.DeclareEvent("ScaleFactorChanged");
        _vm.RegisterBuiltInClass(canvas);
        // Module classes flagged abstract act as enumerations. Each named member is a native
        // shared property whose lambda ignores both of its arguments and returns a fixed integer.
        _vm.RegisterBuiltInClass(new TelsarenClass("ImageStretch") { IsAbstract = true, IsModule = true });
        // Each tuple is deconstructed inside the loop body, so every lambda captures its own
        // value. The values 0 to 3 are exactly the range the ImageViewer Stretch setter accepts.
        foreach (var item in new[] { ("None", 0), ("Fill", 1), ("Uniform", 2), ("UniformToFill", 3) })
        {
            (string name, int value) = item;
            _vm.RegisterNativeSharedProperty("ImageStretch", name, (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("ImageAlignment") { IsAbstract = true, IsModule = true });
        // The values 0 to 8 match the range the ImageViewer ImageAlignment setter checks.
        foreach (var item in new[] { ("Centre", 0), ("TopLeft", 1), ("Top", 2), ("TopRight", 3), ("Left", 4), ("Right", 5), ("BottomLeft", 6), ("Bottom", 7), ("BottomRight", 8) })
        {
            (string name, int value) = item;
            _vm.RegisterNativeSharedProperty("ImageAlignment", name, (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("TextStyle") { IsAbstract = true, IsModule = true });
        // The values 0 to 2 match the range the Label TextStyle setter accepts.
        foreach (var item in new[] { ("Body", 0), ("Headline", 1), ("Caption", 2) })
        {
            (string name, int value) = item;
            _vm.RegisterNativeSharedProperty("TextStyle", name, (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("KeyboardType") { IsAbstract = true, IsModule = true });
        // The upper bound 7 matches the range check in the TextField KeyboardType setter.
        for (int i = 0; i <= 7; i++)
        {
            // The copy is needed because a C# for loop shares one i across all iterations. Without
            // it, every lambda would return 8, the value i holds when the loop ends.
            int value = i;
            // KeyboardTypeName supplies the member name for each index, so names and values come
            // from one counter.
            _vm.RegisterNativeSharedProperty("KeyboardType", KeyboardTypeName(value), (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("ReturnKeyType") { IsAbstract = true, IsModule = true });
        // The upper bound 5 matches the range check in the TextField ReturnKey setter.
        for (int i = 0; i <= 5; i++)
        {
            int value = i;
            _vm.RegisterNativeSharedProperty("ReturnKeyType", ReturnKeyTypeName(value), (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("SystemSymbol") { IsAbstract = true, IsModule = true });
        foreach (SystemSymbolDefinition symbol in SystemSymbolRegistry.All)
        {
            // The foreach variable is fresh on each iteration, so each lambda keeps its own
            // symbol. symbol.Value is read each time the property is accessed, not at
            // registration.
            _vm.RegisterNativeSharedProperty("SystemSymbol", symbol.Name, (_, _) => Value.Int(symbol.Value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("SymbolPosition") { IsAbstract = true, IsModule = true });
        // The values 0 to 3 are the range the Button SymbolPosition setter accepts.
        foreach (var item in new[] { ("Leading", 0), ("Trailing", 1), ("Above", 2), ("Below", 3) })
        {
            (string name, int value) = item;
            _vm.RegisterNativeSharedProperty("SymbolPosition", name, (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("ColourPickerView") { IsAbstract = true, IsModule = true });
        // The values 0 to 2 match the ColourPicker SelectedView setter's range.
        foreach (var item in new[] { ("Spectrum", 0), ("Palette", 1), ("Components", 2) })
        {
            (string name, int value) = item;
            _vm.RegisterNativeSharedProperty("ColourPickerView", name, (_, _) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("ColourPickerPalette") { IsAbstract = true, IsModule = true });
        // The values 0 to 6 match the ColourPicker Palette setter's range.
        foreach (var item in new[] { ("Standard", 0), ("Fluent", 1), ("Material", 2), ("MaterialHalf", 3), ("Flat", 4), ("FlatHalf", 5), ("Sixteen", 6) })
        {
            (string name, int value) = item;
            _vm.RegisterNativeSharedProperty("ColourPickerPalette", name, (_, _) => Value.Int(value));
        }

        // Constructors are declared with zero script arguments, so args holds only index 0. That
        // is the slot the other members pass to State, and it is handed to CreateControl together
        // with the layout control type.
        _vm.RegisterNativeMethod("Button", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.Button, args[0]));
        _vm.RegisterNativeMethod("Label", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.Label, args[0]));
        _vm.RegisterNativeMethod("TextField", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.TextField, args[0]));
        _vm.RegisterNativeMethod("TextArea", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.TextArea, args[0]));
        _vm.RegisterNativeMethod("SearchField", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.SearchField, args[0]));
        _vm.RegisterNativeMethod("ToggleSwitch", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.ToggleSwitch, args[0]));
        _vm.RegisterNativeMethod("Slider", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.Slider, args[0]));
        _vm.RegisterNativeMethod("ProgressBar", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.ProgressBar, args[0]));
        _vm.RegisterNativeMethod("TimePicker", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.TimePicker, args[0]));
        _vm.RegisterNativeMethod("DatePicker", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.DatePicker, args[0]));
        _vm.RegisterNativeMethod("ColourPicker", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.ColourPicker, args[0]));
        _vm.RegisterNativeMethod("ListBox", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.ListBox, args[0]));
        _vm.RegisterNativeMethod("Expander", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.Expander, args[0]));
        _vm.RegisterNativeMethod("TreeView", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.TreeView, args[0]));
        _vm.RegisterNativeMethod("ImageViewer", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.ImageViewer, args[0]));
        _vm.RegisterNativeMethod("Canvas", "Constructor", 0, (_, args) => CreateControl(MobileLayoutControlType.Canvas, args[0]));
        // These helpers run after the constructors are registered and before the shared Control
        // members below.
        RegisterCanvasRuntime();
        RegisterTreeViewRuntime();
        RegisterListRowRuntime();

        // AccessorString takes a getter and a setter lambda over MobileControlState, so one call
        // covers both directions of a string property.
        AccessorString("Control", "Name", s => s.Name, (s, v) => s.Name = v);
        // For Enabled, the getter is registered directly and the setter through AccessorValue,
        // which receives the state and the raw Value.
        _vm.RegisterNativeProperty("Control", "Enabled", (_, args) => Value.Bool(State(args[0]).Enabled));
        AccessorValue("Control", "Enabled", (s, v) => s.Enabled = v.AsBool);
        // Setting Visible true on a canvas schedules a paint; any other
        // control treats Visible as a plain flag.
        _vm.RegisterNativeProperty("Control", "Visible", (_, args) => Value.Bool(State(args[0]).Visible));
        AccessorValue("Control", "Visible", (s, v) =>
        {
            s.Visible = v.AsBool;
            if (s.Type == MobileLayoutControlType.Canvas && s.Visible)
            {
                ScheduleCanvasPaint(s);
            }
        });
        // Tag stores the Value exactly as given, Nothing included, with no type check. The setter
        // returns that same argument.
        _vm.RegisterNativeProperty("Control", "Tag", (_, args) => State(args[0]).Tag);
        _vm.RegisterNativePropertySetter("Control", "Tag", (_, args) =>
        {
            State(args[0]).Tag = args[1];
            return args[1];
        });
        AccessorString("Control", "AccessibleName", s => s.AccessibleName, (s, v) => s.AccessibleName = v);
        AccessorString("Control", "AccessibleHint", s => s.AccessibleHint, (s, v) => s.AccessibleHint = v);
        // Focused has no setter. Scripts change focus only through SetFocus and ClearFocus, which
        // both call FocusControlFromVm and differ only in the flag.
        _vm.RegisterNativeProperty("Control", "Focused", (_, args) => Value.Bool(State(args[0]).Focused));
        _vm.RegisterNativeMethod("Control", "SetFocus", 0, (_, args) =>
        {
            FocusControlFromVm(State(args[0]), true);
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("Control", "ClearFocus", 0, (_, args) =>
        {
            FocusControlFromVm(State(args[0]), false);
            return Value.NothingValue;
        });

        AccessorString("Button", "Text", s => s.Text, (s, v) => s.Text = v);
        _vm.RegisterNativeProperty("Button", "Symbol", (_, args) => Value.Int(State(args[0]).Symbol));
        // The stored symbol is whatever SystemSymbolRegistry.Normalise returns, so reading Symbol
        // back may not give the integer that was assigned.
        AccessorValue("Button", "Symbol", (s, v) => s.Symbol = SystemSymbolRegistry.Normalise((int)v.AsInt));
        _vm.RegisterNativeProperty("Button", "SymbolPosition", (_, args) => Value.Int(State(args[0]).SymbolPosition));
        AccessorValue("Button", "SymbolPosition", (s, v) =>
        {
            int position = (int)v.AsInt;
            // Only 0 to 3 are accepted, matching the SymbolPosition module. For example, assigning
            // 4 throws and leaves the old position in place.
            if (position is < 0 or > 3)
            {
                throw Error("SymbolPosition must be Leading, Trailing, Above or Below.");
            }
            s.SymbolPosition = position;
        });
        // When no TextColour has been set (null), the getter reports the constant 0xFF000000
        // instead. The same fallback is used for every control with a TextColour.
        _vm.RegisterNativeProperty("Button", "TextColour", (_, args) => Value.Colour(State(args[0]).TextColour ?? 0xFF000000L));
        AccessorValue("Button", "TextColour", (s, v) => s.TextColour = v.AsColour);
        AccessorString("Label", "Text", s => s.Text, (s, v) => s.Text = v);
        _vm.RegisterNativeProperty("Label", "TextStyle", (_, args) => Value.Int(State(args[0]).TextStyle));
        AccessorValue("Label", "TextStyle", (s, v) =>
        {
            int style = (int)v.AsInt;
            // Label styles are limited to 0 to 2, the three TextStyle constants. Any other integer
            // throws before the state changes.
            if (style is < 0 or > 2)
            {
                throw Error("TextStyle must be Body, Headline or Caption.");
            }
            s.TextStyle = style;
        });
        _vm.RegisterNativeProperty("Label", "TextAlignment", (_, args) => Value.Int(State(args[0]).TextAlignment));
        AccessorValue("Label", "TextAlignment", (s, v) =>
        {
            int alignment = (int)v.AsInt;
            // TextAlignment uses 0 to 2 for Left, Centre and Right on every text control. No
            // module class is registered for it here, so scripts pass the integers directly.
            if (alignment is < 0 or > 2)
            {
                throw Error("TextAlignment must be Left, Centre or Right.");
            }
            s.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("Label", "TextColour", (_, args) => Value.Colour(State(args[0]).TextColour ?? 0xFF000000L));
        AccessorValue("Label", "TextColour", (s, v) => s.TextColour = v.AsColour);
        _vm.RegisterNativeProperty("Label", "Multiline", (_, args) => Value.Bool(State(args[0]).Multiline));
        AccessorValue("Label", "Multiline", (s, v) => s.Multiline = v.AsBool);
        // A bound control reports the binding's Value. The getter falls back to the local Text
        // only when there is no binding or the binding's Value is null.
        _vm.RegisterNativeProperty("TextField", "Text", (_, args) => Value.Str(State(args[0]).TextBinding?.Value ?? State(args[0]).Text));
        _vm.RegisterNativePropertySetter("TextField", "Text", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            // Truncation applies only when a positive limit is set; zero means the text is stored
            // unchanged. For example, with a limit of 4, "abcdef" goes through TruncateAtBoundary
            // with 4 before it is stored.
            string text = state.MaximumCharactersAllowed > 0
                ? MobileTextFieldView.TruncateAtBoundary(args[1].AsStr, state.MaximumCharactersAllowed)
                : args[1].AsStr;
            // When a binding exists, the text goes only to binding.Set and PostControlState is not
            // called here. Otherwise the local Text is updated and the new state is posted.
            if (state.TextBinding is { } binding)
            {
                binding.Set(text);
            }
            else
            {
                state.Text = text;
                PostControlState(state);
            }
            // The setter returns the possibly truncated text, so the script sees what was actually
            // stored rather than its argument.
            return Value.Str(text);
        });
        AccessorString("TextField", "PlaceholderText", s => s.PlaceholderText, (s, v) => s.PlaceholderText = v);
        _vm.RegisterNativeProperty("TextField", "TextColour", (_, args) => Value.Colour(State(args[0]).TextColour ?? 0xFF000000L));
        AccessorValue("TextField", "TextColour", (s, v) => s.TextColour = v.AsColour);
        _vm.RegisterNativeProperty("TextField", "TextAlignment", (_, args) => Value.Int(State(args[0]).TextAlignment));
        AccessorValue("TextField", "TextAlignment", (s, v) =>
        {
            int alignment = (int)v.AsInt;
            if (alignment is < 0 or > 2)
            {
                throw Error("TextAlignment must be Left, Centre or Right.");
            }
            s.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("TextField", "Password", (_, args) => Value.Bool(State(args[0]).Password));
        AccessorValue("TextField", "Password", (s, v) => s.Password = v.AsBool);
        _vm.RegisterNativeProperty("TextField", "ReadOnly", (_, args) => Value.Bool(State(args[0]).ReadOnly));
        AccessorValue("TextField", "ReadOnly", (s, v) => s.ReadOnly = v.AsBool);
        _vm.RegisterNativeProperty("TextField", "MaximumCharactersAllowed", (_, args) => Value.Int(State(args[0]).MaximumCharactersAllowed));
        AccessorValue("TextField", "MaximumCharactersAllowed", (s, v) =>
        {
            int maximum = (int)v.AsInt;
            // Negative limits throw. Zero is accepted and turns the limit off for later Text
            // assignments.
            if (maximum < 0)
            {
                throw Error("MaximumCharactersAllowed must be zero or a positive number.");
            }
            s.MaximumCharactersAllowed = maximum;
            // Text already stored is cut to the new limit right away, so lowering the maximum
            // shortens existing content.
            s.Text = MobileTextFieldView.TruncateAtBoundary(s.Text, maximum);
        });
        _vm.RegisterNativeProperty("TextField", "KeyboardType", (_, args) => Value.Int(State(args[0]).KeyboardType));
        AccessorValue("TextField", "KeyboardType", (s, v) =>
        {
            int type = (int)v.AsInt;
            // The accepted range 0 to 7 is the same counter range used to register the
            // KeyboardType constants.
            if (type is < 0 or > 7)
            {
                throw Error("KeyboardType must be a defined KeyboardType value.");
            }
            s.KeyboardType = type;
        });
        _vm.RegisterNativeProperty("TextField", "ReturnKey", (_, args) => Value.Int(State(args[0]).ReturnKey));
        AccessorValue("TextField", "ReturnKey", (s, v) =>
        {
            int key = (int)v.AsInt;
            // The accepted range 0 to 5 is the same counter range used to register the
            // ReturnKeyType constants.
            if (key is < 0 or > 5)
            {
                throw Error("ReturnKey must be a defined ReturnKeyType value.");
            }
            s.ReturnKey = key;
        });
        _vm.RegisterNativeProperty("TextField", "ClearOnReturn", (_, args) => Value.Bool(State(args[0]).ClearOnReturn));
        AccessorValue("TextField", "ClearOnReturn", (s, v) => s.ClearOnReturn = v.AsBool);
        // TextArea's Text getter and setter follow the same binding-first and truncation rules as
        // TextField.
        _vm.RegisterNativeProperty("TextArea", "Text", (_, args) => Value.Str(State(args[0]).TextBinding?.Value ?? State(args[0]).Text));
        _vm.RegisterNativePropertySetter("TextArea", "Text", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            string text = state.MaximumCharactersAllowed > 0
                ? MobileTextFieldView.TruncateAtBoundary(args[1].AsStr, state.MaximumCharactersAllowed)
                : args[1].AsStr;
            if (state.TextBinding is { } binding)
            {
                binding.Set(text);
            }
            else
            {
                state.Text = text;
                PostControlState(state);
            }
            return Value.Str(text);
        });
        AccessorString("TextArea", "PlaceholderText", s => s.PlaceholderText, (s, v) => s.PlaceholderText = v);
        _vm.RegisterNativeProperty("TextArea", "PreferredHeight", (_, args) => Value.Dbl(State(args[0]).TextPreferredHeight));
        // PreferredHeight is stored as a double with no range check, and the setter returns the
        // original argument.
        _vm.RegisterNativePropertySetter("TextArea", "PreferredHeight", (_, args) =>
        {
            State(args[0]).TextPreferredHeight = args[1].AsDbl;
            return args[1];
        });
        _vm.RegisterNativeProperty("TextArea", "TextColour", (_, args) => Value.Colour(State(args[0]).TextColour ?? 0xFF000000L));
        AccessorValue("TextArea", "TextColour", (s, v) => s.TextColour = v.AsColour);
        _vm.RegisterNativeProperty("TextArea", "TextAlignment", (_, args) => Value.Int(State(args[0]).TextAlignment));
        AccessorValue("TextArea", "TextAlignment", (s, v) =>
        {
            int alignment = (int)v.AsInt;
            if (alignment is < 0 or > 2)
            {
                throw Error("TextAlignment must be Left, Centre or Right.");
            }
            s.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("TextArea", "ReadOnly", (_, args) => Value.Bool(State(args[0]).ReadOnly));
        AccessorValue("TextArea", "ReadOnly", (s, v) => s.ReadOnly = v.AsBool);
        _vm.RegisterNativeProperty("TextArea", "MaximumCharactersAllowed", (_, args) => Value.Int(State(args[0]).MaximumCharactersAllowed));
        // As with TextField, a negative limit throws, and the current Text is cut immediately to a
        // new maximum.
        AccessorValue("TextArea", "MaximumCharactersAllowed", (s, v) =>
        {
            int maximum = (int)v.AsInt;
            if (maximum < 0)
            {
                throw Error("MaximumCharactersAllowed must be zero or a positive number.");
            }
            s.MaximumCharactersAllowed = maximum;
            s.Text = MobileTextFieldView.TruncateAtBoundary(s.Text, maximum);
        });
        // SearchField's Text follows the same binding-first read and truncating write as the other
        // text controls.
        _vm.RegisterNativeProperty("SearchField", "Text", (_, args) => Value.Str(State(args[0]).TextBinding?.Value ?? State(args[0]).Text));
        _vm.RegisterNativePropertySetter("SearchField", "Text", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            string text = state.MaximumCharactersAllowed > 0
                ? MobileTextFieldView.TruncateAtBoundary(args[1].AsStr, state.MaximumCharactersAllowed)
                : args[1].AsStr;
            if (state.TextBinding is { } binding)
            {
                binding.Set(text);
            }
            else
            {
                state.Text = text;
                PostControlState(state);
            }
            return Value.Str(text);
        });
        AccessorString("SearchField", "PlaceholderText", s => s.PlaceholderText, (s, v) => s.PlaceholderText = v);
        _vm.RegisterNativeProperty("SearchField", "TextColour", (_, args) => Value.Colour(State(args[0]).TextColour ?? 0xFF000000L));
        AccessorValue("SearchField", "TextColour", (s, v) => s.TextColour = v.AsColour);
        _vm.RegisterNativeProperty("SearchField", "TextAlignment", (_, args) => Value.Int(State(args[0]).TextAlignment));
        AccessorValue("SearchField", "TextAlignment", (s, v) =>
        {
            int alignment = (int)v.AsInt;
            if (alignment is < 0 or > 2)
            {
                throw Error("TextAlignment must be Left, Centre or Right.");
            }
            s.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("SearchField", "ReadOnly", (_, args) => Value.Bool(State(args[0]).ReadOnly));
        AccessorValue("SearchField", "ReadOnly", (s, v) => s.ReadOnly = v.AsBool);
        // The script name HasClearButton maps to the state field SearchHasClearButton.
        _vm.RegisterNativeProperty("SearchField", "HasClearButton", (_, args) => Value.Bool(State(args[0]).SearchHasClearButton));
        AccessorValue("SearchField", "HasClearButton", (s, v) => s.SearchHasClearButton = v.AsBool);
        _vm.RegisterNativeProperty("SearchField", "MaximumCharactersAllowed", (_, args) => Value.Int(State(args[0]).MaximumCharactersAllowed));
        AccessorValue("SearchField", "MaximumCharactersAllowed", (s, v) =>
        {
            int maximum = (int)v.AsInt;
            if (maximum < 0)
            {
                throw Error("MaximumCharactersAllowed must be zero or a positive number.");
            }
            s.MaximumCharactersAllowed = maximum;
            s.Text = MobileTextFieldView.TruncateAtBoundary(s.Text, maximum);
        });
        // Clear empties the text through the binding when one is attached, or sets the local Text
        // to "" and posts the state. It returns Nothing.
        _vm.RegisterNativeMethod("SearchField", "Clear", 0, (_, args) =>
        {
            MobileControlState state = State(args[0]);
            if (state.TextBinding is { } binding)
            {
                binding.Set("");
            }
            else
            {
                state.Text = "";
                PostControlState(state);
            }
            return Value.NothingValue;
        });

        AccessorString("ToggleSwitch", "Text", s => s.Text, (s, v) => s.Text = v);
        // The bound value wins. The local Checked is used only when there is no binding or its
        // Value is null.
        _vm.RegisterNativeProperty("ToggleSwitch", "Checked", (_, args) => Value.Bool(State(args[0]).CheckedBinding?.Value ?? State(args[0]).Checked));
        _vm.RegisterNativePropertySetter("ToggleSwitch", "Checked", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            bool value = args[1].AsBool;
            // With a binding, the local Checked field is left untouched and no state is posted
            // from here.
            if (state.CheckedBinding is { } binding)
            {
                binding.Set(value);
            }
            else
            {
                state.Checked = value;
                PostControlState(state);
            }
            return Value.Bool(value);
        });

        AccessorString("Expander", "Text", s => s.Text, (s, v) => s.Text = v);
        // Expanded reads the binding first and falls back to IsExpanded, mirroring ToggleSwitch
        // Checked.
        _vm.RegisterNativeProperty("Expander", "Expanded", (_, args) => Value.Bool(State(args[0]).ExpandedBinding?.Value ?? State(args[0]).IsExpanded));
        _vm.RegisterNativePropertySetter("Expander", "Expanded", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            bool value = args[1].AsBool;
            if (state.ExpandedBinding is { } binding)
            {
                binding.Set(value);
            }
            else
            {
                state.IsExpanded = value;
                PostControlState(state);
            }
            return Value.Bool(value);
        });

        _vm.RegisterNativeProperty("Slider", "Value", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            // The binding's value wins over the local SliderValue, just as with the other bound
            // properties.
            return Value.Dbl(state.ValueBinding?.Value ?? state.SliderValue);
        });
        _vm.RegisterNativePropertySetter("Slider", "Value", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            // The argument goes through ReadSliderNumber and then ClampSliderValue. The result,
            // not the raw argument, is what is stored or sent to the binding and what is returned.
            double value = state.ClampSliderValue(ReadSliderNumber(args[1]));
            if (state.ValueBinding is { } binding)
            {
                binding.Set(value);
            }
            else
            {
                state.SliderValue = value;
                PostControlState(state);
            }
            return Value.Dbl(value);
        });
        _vm.RegisterNativeProperty("Slider", "Minimum", (_, args) => Value.Dbl(State(args[0]).SliderMinimum));
        // Minimum and Maximum share SetSliderBound; true selects the minimum and false the
        // maximum.
        AccessorValue("Slider", "Minimum", (s, v) => SetSliderBound(s, ReadSliderNumber(v), true));
        _vm.RegisterNativeProperty("Slider", "Maximum", (_, args) => Value.Dbl(State(args[0]).SliderMaximum));
        AccessorValue("Slider", "Maximum", (s, v) => SetSliderBound(s, ReadSliderNumber(v), false));
        _vm.RegisterNativeProperty("ProgressBar", "Value", (_, args) => Value.Dbl(State(args[0]).ProgressValue));
        // ProgressBar Value is clamped through ClampProgressValue, like Slider Value, but has no
        // binding path. The setter lambda goes through AccessorValue.
        AccessorValue("ProgressBar", "Value", (s, v) => s.ProgressValue = s.ClampProgressValue(ReadProgressNumber(v)));
        _vm.RegisterNativeProperty("ProgressBar", "Minimum", (_, args) => Value.Dbl(State(args[0]).ProgressMinimum));
        // The bounds go through SetProgressBound with the same true-for-minimum, false-for-maximum
        // flag as the slider.
        AccessorValue("ProgressBar", "Minimum", (s, v) => SetProgressBound(s, ReadProgressNumber(v), true));
        _vm.RegisterNativeProperty("ProgressBar", "Maximum", (_, args) => Value.Dbl(State(args[0]).ProgressMaximum));
        AccessorValue("ProgressBar", "Maximum", (s, v) => SetProgressBound(s, ReadProgressNumber(v), false));
        _vm.RegisterNativeProperty("ProgressBar", "Indeterminate", (_, args) => Value.Bool(State(args[0]).ProgressIndeterminate));
        AccessorValue("ProgressBar", "Indeterminate", (s, v) => s.ProgressIndeterminate = v.AsBool);
        // SelectedTime is built by CreateTimeInterval from the state, and the setter hands the
        // whole value to SetTimeControlValue.
        _vm.RegisterNativeProperty("TimePicker", "SelectedTime", (_, args) => CreateTimeInterval(State(args[0])));
        _vm.RegisterNativePropertySetter("TimePicker", "SelectedTime", (_, args) => SetTimeControlValue(State(args[0]), args[1]));
        // Hour and Minute are read from the value TimeFromControlTicks derives from the state,
        // instead of from separate fields.
        _vm.RegisterNativeProperty("TimePicker", "Hour", (_, args) => Value.Int(TimeFromControlTicks(State(args[0])).Hours));
        // SetTimeControlPart receives part 0 for the hour and part 1 for the minute, so both
        // setters share one update routine.
        _vm.RegisterNativePropertySetter("TimePicker", "Hour", (_, args) => SetTimeControlPart(State(args[0]), args[1], part: 0));
        _vm.RegisterNativeProperty("TimePicker", "Minute", (_, args) => Value.Int(TimeFromControlTicks(State(args[0])).Minutes));
        _vm.RegisterNativePropertySetter("TimePicker", "Minute", (_, args) => SetTimeControlPart(State(args[0]), args[1], part: 1));
        _vm.RegisterNativeProperty("TimePicker", "Use24HourClock", (_, args) => Value.Bool(State(args[0]).TimeUse24HourClock));
        AccessorValue("TimePicker", "Use24HourClock", (s, v) => s.TimeUse24HourClock = v.AsBool);
        _vm.RegisterNativeProperty("TimePicker", "MinuteIncrement", (_, args) => Value.Int(State(args[0]).TimeMinuteIncrement));
        AccessorValue("TimePicker", "MinuteIncrement", (s, v) =>
        {
            int increment = (int)v.AsInt;
            // Only the five listed step sizes are accepted. For example, 20 throws even though it
            // lies between 15 and 30.
            if (increment is not (1 or 5 or 10 or 15 or 30))
            {
                throw Error("MinuteIncrement must be 1, 5, 10, 15 or 30.");
            }
            s.TimeMinuteIncrement = increment;
        });
        // The date is read through CreateDateInterval and written through SetDateControlValue,
        // mirroring SelectedTime.
        _vm.RegisterNativeProperty("DatePicker", "SelectedDate", (_, args) => CreateDateInterval(State(args[0])));
        _vm.RegisterNativePropertySetter("DatePicker", "SelectedDate", (_, args) => SetDateControlValue(State(args[0]), args[1]));
        // The getter reports CurrentColour for the state, and the setter delegates conversion and
        // storage to SetColourValue.
        _vm.RegisterNativeProperty("ColourPicker", "SelectedColour", (_, args) => Value.Colour(CurrentColour(State(args[0]))));
        _vm.RegisterNativePropertySetter("ColourPicker", "SelectedColour", (_, args) => SetColourValue(State(args[0]), args[1]));
        _vm.RegisterNativeProperty("ColourPicker", "ShowAlpha", (_, args) => Value.Bool(State(args[0]).ColourShowAlpha));
        AccessorValue("ColourPicker", "ShowAlpha", (s, v) => s.ColourShowAlpha = v.AsBool);
        _vm.RegisterNativeProperty("ColourPicker", "SelectedView", (_, args) => Value.Int(State(args[0]).ColourView));
        AccessorValue("ColourPicker", "SelectedView", (s, v) =>
        {
            int view = (int)v.AsInt;
            // Views 0 to 2 correspond to the Spectrum, Palette and Components constants.
            if (view is < 0 or > 2)
            {
                throw Error("SelectedView must be Spectrum, Palette or Components.");
            }
            s.ColourView = view;
        });
        _vm.RegisterNativeProperty("ColourPicker", "Palette", (_, args) => Value.Int(State(args[0]).ColourPalette));
        AccessorValue("ColourPicker", "Palette", (s, v) =>
        {
            int palette = (int)v.AsInt;
            // Palettes 0 to 6 correspond to the seven ColourPickerPalette constants.
            if (palette is < 0 or > 6)
            {
                throw Error("Palette must be a ColourPickerPalette value.");
            }
            s.ColourPalette = palette;
        });
        // The reported index passes through NormalisedListIndex, so scripts see the normalised
        // selection rather than a raw stored value.
        _vm.RegisterNativeProperty("ListBox", "SelectedRowIndex", (_, args) => Value.Int(NormalisedListIndex(State(args[0]))));
        _vm.RegisterNativePropertySetter("ListBox", "SelectedRowIndex", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            int value = (int)args[1].AsInt;
            // Nothing is read as -1, which clears the selection.
            if (args[1].IsNothing)
            {
                value = -1;
            }
            // Valid indexes run from -1 to the row count minus one. With 3 rows, -1, 0, 1 and 2
            // are accepted and 3 throws.
            if (value < -1 || value >= state.ListRows.Count)
            {
                throw Error("ListBox.SelectedRowIndex is outside the rows collection.");
            }
            SetListSelection(state, value);
            return Value.Int(value);
        });
        _vm.RegisterNativeProperty("ListBox", "SelectedRowText", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            int index = NormalisedListIndex(state);
            // The getter returns an empty string when nothing is selected or the normalised index
            // falls outside the rows.
            return Value.Str(index >= 0 && index < state.ListRows.Count ? state.ListRows[index] : "");
        });
        _vm.RegisterNativeProperty("ListBox", "RowCount", (_, args) => Value.Int(State(args[0]).ListRows.Count));
        // The arity counts script arguments only. AddRow and RemoveRow read args[1], and InsertRow
        // reads args[1] and args[2].
        _vm.RegisterNativeMethod("ListBox", "AddRow", 1, (_, args) => AppendListRow(State(args[0]), args[1]));
        _vm.RegisterNativeMethod("ListBox", "InsertRow", 2, (_, args) => InsertListRow(State(args[0]), args[1], args[2]));
        _vm.RegisterNativeMethod("ListBox", "RemoveRow", 1, (_, args) => RemoveListRow(State(args[0]), args[1]));
        _vm.RegisterNativeMethod("ListBox", "RemoveAllRows", 0, (_, args) =>
        {
            MobileControlState state = State(args[0]);
            // ListRows and ListRowDetails are replaced with new empty collections, while tags and
            // icons are released one by one first.
            state.ListRows = [];
            // Each tag is released by index while the list still holds it. Clearing first would
            // leave nothing to release.
            for (int i = 0; i < state.ListRowTags.Count; i++)
            {
                ReleaseRowTag(state, i);
            }
            state.ListRowTags.Clear();
            // Icons get the same release-then-clear treatment as tags.
            for (int i = 0; i < state.ListRowIcons.Count; i++)
            {
                ReleaseRowIcon(state, i);
            }
            state.ListRowIcons.Clear();
            state.ListRowDetails = [];
            // The selection is reset to -1 last, after all row collections are empty.
            SetListSelection(state, -1);
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "RowTextAt", 1, (_, args) => RowTextAtValue(State(args[0]), args[1]));
        _vm.RegisterNativeMethod("ListBox", "SetRowText", 2, (_, args) => SetRowTextAtValue(State(args[0]), args[1], args[2]));
        _vm.RegisterNativeMethod("ListBox", "RowTag", 1, (_, args) => RowTagAtValue(State(args[0]), args[1]));
        _vm.RegisterNativeMethod("ListBox", "SetRowTag", 2, (_, args) => SetRowTagAtValue(State(args[0]), args[1], args[2]));
        // The popup menu runtime receives the Control base class, a control factory, and the same
        // list-selection routines ListBox uses, so both share one selection logic.
        RegisterPopupMenuRuntime(
            control,
            (type, parent) => CreateControl(type, parent),
            NormalisedListIndex,
            ApplyListSelection,
            SetListSelection);
        _vm.RegisterNativeProperty("ImageViewer", "Image", (_, args) => State(args[0]).Image);
        _vm.RegisterNativePropertySetter("ImageViewer", "Image", (_, args) =>
        {
            MobileControlState state = State(args[0]);
            Value next = args[1];
            // Only Nothing or an object whose runtime class is assignable to Picture passes. Any
            // other value throws before the stored image changes.
            if (!next.IsNothing && (!next.IsObject ||
                    !_vm.IsRuntimeTypeAssignableTo(((TelsarenObject)next.AsObject).Class.Name, "Picture")))
            {
                throw Error("ImageViewer.Image requires a Picture or Nothing.");
            }
            // A previous image is released from native storage before it is replaced, and a
            // non-Nothing new image is retained. This keeps one retain per stored picture.
            if (!state.Image.IsNothing)
            {
                _vm.ReleaseValueFromNativeStorage(state.Image);
            }
            state.Image = next;
            if (!next.IsNothing)
            {
                _vm.RetainValueForNativeStorage(next);
            }
            // The payload is rebuilt from the new picture, or set to null for Nothing, before the
            // state is posted.
            state.ImagePayload = next.IsNothing ? null : CreateImagePayload(next);
            PostControlState(state);
            return next;
        });
        _vm.RegisterNativeProperty("ImageViewer", "Stretch", (_, args) => Value.Int(State(args[0]).ImageStretch));
        AccessorValue("ImageViewer", "Stretch", (s, v) =>
        {
            int stretch = (int)v.AsInt;
            // Stretch accepts 0 to 3, the four ImageStretch constants.
            if (stretch is < 0 or > 3)
            {
                throw Error("Stretch must be an ImageStretch value.");
            }
            s.ImageStretch = stretch;
        });
        _vm.RegisterNativeProperty("ImageViewer", "ImageAlignment", (_, args) => Value.Int(State(args[0]).ImageAlignment));
        AccessorValue("ImageViewer", "ImageAlignment", (s, v) =>
        {
            int alignment = (int)v.AsInt;
            // Alignment accepts 0 to 8, the nine ImageAlignment constants.
            if (alignment is < 0 or > 8)
            {
                throw Error("ImageAlignment must be an ImageAlignment value.");
            }
            s.ImageAlignment = alignment;
        });
        // AlternativeText is a plain string property with no validation.
        AccessorString("ImageViewer", "AlternativeText", s => s.AlternativeText, (s, v) => s.AlternativeText = v);
    }
}
