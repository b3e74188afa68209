/*
 * Registers the script-facing control runtime with the VM. The abstract Control class and its
 * subclasses are declared first, each with its events, and registered as built-in classes. Next
 * come module-style classes whose shared properties return fixed integers, then constructors that
 * map each class to a layout control type. Last come the native getters, setters and methods.
 * Nearly every accessor finds the receiver's state with State(args[0]). A writable value that has
 * a binding goes to the binding; otherwise it is stored on the state and pushed with
 * PostControlState.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Buffers;
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Threading;
using Telsaren.Compiler;
using Telsaren.VM;
using Telsaren.Mobile.Layout;
using Telsaren.StdLib;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Must run before scripts create controls, since it defines every class, constructor and
    /// member they call. It hooks the handler first, then registers the classes, the enum modules,
    /// the constructors, the helper runtimes and finally the properties and methods.
    /// </summary>
    private void RegisterControlRuntime()
    {
        // Subscribes to handler changes on the VM before any class exists, so the session sees
        // every later change to the native event handlers.
        _vm.NativeEventHandlersChanged += OnNativeEventHandlersChanged;

        // Control is abstract, so scripts get only its subclasses. The three events declared here
        // become part of every class that calls InheritFrom(control) below.
        var control = new TelsarenClass("Control") { IsAbstract = true };
        foreach (var eventName in new[] { "Opening", "FocusReceived", "FocusLost" })
            control.DeclareEvent(eventName);
        // Each class is fully declared, events included, before it is registered. Control is
        // registered ahead of its subclasses, which take it as their base.
        _vm.RegisterBuiltInClass(control);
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
        // The markdown viewer is declared in another helper but receives the same Control base, so
        // it inherits the three shared events.
        RegisterMarkdownViewer(control);
        var searchField = new TelsarenClass("SearchField");
        searchField.InheritFrom(control);
        searchField.DeclareEvent("TextChanged");
        searchField.DeclareEvent("Pressed");
        searchField.DeclareEvent("Cleared");
        _vm.RegisterBuiltInClass(searchField);
        var toggleSwitch = new TelsarenClass("ToggleSwitch");
        toggleSwitch.InheritFrom(control);
        toggleSwitch.DeclareEvent("CheckedChanged");
        _vm.RegisterBuiltInClass(toggleSwitch);
        var slider = new TelsarenClass("Slider");
        slider.InheritFrom(control);
        slider.DeclareEvent("ValueChanged");
        _vm.RegisterBuiltInClass(slider);
        var progressBar = new TelsarenClass("ProgressBar");
        progressBar.InheritFrom(control);
        _vm.RegisterBuiltInClass(progressBar);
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
        // Canvas declares the most events of any class here, covering painting, pointer input,
        // keys and scale changes, in addition to the three it inherits from Control.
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

        // Each enum-like group is an abstract module class. Its members are shared properties
        // whose getters ignore their arguments and return a fixed integer captured by the lambda,
        // so ImageStretch.Uniform always yields 2.
        _vm.RegisterBuiltInClass(new TelsarenClass("ImageStretch") { IsAbstract = true, IsModule = true });
        // A foreach deconstruction gives every iteration its own name and value, so each lambda
        // captures its own number without an extra copy.
        foreach (var (name, value) in new[] {
            ("None", 0), ("Fill", 1), ("Uniform", 2), ("UniformToFill", 3) })
        {
            _vm.RegisterNativeSharedProperty("ImageStretch",name,
                (_,_) => Value.Int(value));
        }
        // The nine alignment values run from 0 to 8, with Centre at 0. The ImageViewer
        // ImageAlignment setter checks against MobileImageAlignment.Maximum.
        _vm.RegisterBuiltInClass(new TelsarenClass("ImageAlignment") { IsAbstract = true, IsModule = true });
        foreach (var (name, value) in new[] {
            ("Centre", 0), ("TopLeft", 1), ("Top", 2), ("TopRight", 3),
            ("Left", 4), ("Right", 5), ("BottomLeft", 6), ("Bottom", 7),
            ("BottomRight", 8) })
        {
            _vm.RegisterNativeSharedProperty("ImageAlignment",name,
                (_,_) => Value.Int(value));
        }
        // These three values, 0 to 2, are exactly the range the Label TextStyle setter accepts.
        _vm.RegisterBuiltInClass(new TelsarenClass("TextStyle") { IsAbstract = true, IsModule = true });
        foreach (var (name, value) in new[] {
            ("Body", 0),
            ("Headline", 1),
            ("Caption", 2) })
        {
            _vm.RegisterNativeSharedProperty("TextStyle",name,
                (_,_) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("KeyboardType") { IsAbstract = true, IsModule = true });
        // The names come from KeyboardName for every value 0 to 7. The TextField KeyboardType
        // setter accepts the same range.
        for (var value = 0; value <= MobileKeyboardTypes.Maximum; value++)
        {
            // A for loop has one variable for all iterations. Without this copy, every lambda
            // would read the final value, MobileKeyboardTypes.Maximum + 1, once the loop ends.
            var shared = value;
            _vm.RegisterNativeSharedProperty("KeyboardType",KeyboardName(shared),
                (_,_) => Value.Int(shared));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("ReturnKeyType") { IsAbstract = true, IsModule = true });
        // The names come from ReturnName for every value 0 to 5, which is the range the
        // ReturnKey setter accepts.
        for (var value = 0; value <= MobileReturnKeys.Maximum; value++)
        {
            // The per-iteration copy matters here for the same reason as above. Without it, every
            // ReturnKeyType property would return MobileReturnKeys.Maximum + 1.
            var shared = value;
            _vm.RegisterNativeSharedProperty("ReturnKeyType",ReturnName(shared),
                (_,_) => Value.Int(shared));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("SystemSymbol") { IsAbstract = true, IsModule = true });
        // Property names and values come from SystemSymbolRegistry.All. Because the foreach
        // variable is fresh in each iteration, each getter returns its own symbol's Value.
        foreach (var symbol in SystemSymbolRegistry.All)
            _vm.RegisterNativeSharedProperty("SystemSymbol",symbol.Name,
                (_,_) => Value.Int(symbol.Value));
        // The four positions, 0 to 3, match the error text of the Button SymbolPosition setter,
        // which checks against MobileSymbolPositions.Maximum.
        _vm.RegisterBuiltInClass(new TelsarenClass("SymbolPosition") { IsAbstract = true, IsModule = true });
        foreach (var (name, value) in new[] {
            ("Leading", 0),
            ("Trailing", 1),
            ("Above", 2),
            ("Below", 3) })
        {
            _vm.RegisterNativeSharedProperty("SymbolPosition",name,
                (_,_) => Value.Int(value));
        }
        _vm.RegisterBuiltInClass(new TelsarenClass("ColourPickerView") { IsAbstract = true, IsModule = true });
        foreach (var (name, value) in new[] {
            ("Spectrum", 0),
            ("Palette", 1),
            ("Components", 2) })
        {
            _vm.RegisterNativeSharedProperty("ColourPickerView",name,
                (_,_) => Value.Int(value));
        }
        // The seven palette values, 0 to 6, are what the ColourPicker Palette setter checks
        // against MobileColourPickerPalettes.Maximum.
        _vm.RegisterBuiltInClass(new TelsarenClass("ColourPickerPalette") { IsAbstract = true, IsModule = true });
        foreach (var (name, value) in new[] {
            ("Standard", 0),
            ("Fluent", 1),
            ("Material", 2),
            ("MaterialHalf", 3),
            ("Flat", 4),
            ("FlatHalf", 5),
            ("Sixteen", 6) })
        {
            _vm.RegisterNativeSharedProperty("ColourPickerPalette",name,
                (_,_) => Value.Int(value));
        }

        // Each constructor takes zero script arguments. args[0] is the instance being built, and
        // NewControl attaches it to the given layout control type, so each class maps to exactly
        // one layout type.
        _vm.RegisterNativeMethod("Button", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.Button, args[0]));
        _vm.RegisterNativeMethod("Label", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.Label, args[0]));
        _vm.RegisterNativeMethod("TextField", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.TextField, args[0]));
        _vm.RegisterNativeMethod("TextArea", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.TextArea, args[0]));
        _vm.RegisterNativeMethod(MarkdownViewerType, "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.MarkdownViewer, args[0]));
        _vm.RegisterNativeMethod("SearchField", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.SearchField, args[0]));
        // The script class ToggleSwitch is the ToggleSwitch layout type.
        _vm.RegisterNativeMethod("ToggleSwitch", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.ToggleSwitch, args[0]));
        _vm.RegisterNativeMethod("Slider", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.Slider, args[0]));
        _vm.RegisterNativeMethod("ProgressBar", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.ProgressBar, args[0]));
        _vm.RegisterNativeMethod("TimePicker", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.TimePicker, args[0]));
        _vm.RegisterNativeMethod("DatePicker", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.DatePicker, args[0]));
        _vm.RegisterNativeMethod("ColourPicker", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.ColourPicker, args[0]));
        _vm.RegisterNativeMethod("ListBox", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.ListBox, args[0]));
        _vm.RegisterNativeMethod("Expander", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.Expander, args[0]));
        _vm.RegisterNativeMethod("TreeView", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.TreeView, args[0]));
        _vm.RegisterNativeMethod("ImageViewer", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.ImageViewer, args[0]));
        _vm.RegisterNativeMethod("Canvas", "Constructor", 0,
            (_, args) => NewControl(MobileLayoutControlType.Canvas, args[0]));
        // Canvas, tree view and list-row members are registered by helpers once the constructors
        // exist and before the shared Control properties.
        RegisterCanvasRuntime();
        RegisterTreeViewRuntime();
        RegisterListRowRuntime();
        // Name is a plain string property, so RegisterProperty supplies both the getter and the
        // setter from the two lambdas.
        RegisterProperty<string>(
            "Control", "Name", state => state.Name, (state, value) => state.Name = value);
        _vm.RegisterNativeProperty("Control", "Enabled", (_, args) =>
            Value.Bool(State(args[0]).Enabled));
        // Enabled gets its own getter because it returns a Bool. RegisterPropertySetter only
        // converts the argument with AsBool.
        RegisterPropertySetter("Control", "Enabled",
            (state, value) => state.Enabled = value.AsBool);
        _vm.RegisterNativeProperty("Control", "Visible", (_, args) =>
            Value.Bool(State(args[0]).Visible));
        // Making a canvas visible schedules a paint so its contents are drawn. Hiding a canvas, or
        // changing visibility on any other control type, schedules nothing.
        RegisterPropertySetter("Control", "Visible", (state, value) =>
        {
            state.Visible = value.AsBool;
            if (state.Type == MobileLayoutControlType.Canvas && state.Visible)
                ScheduleCanvasPaint(state);
        });
        // Tag returns whatever script value was stored, of any type, with no conversion.
        _vm.RegisterNativeProperty("Control", "Tag", (_, args) => State(args[0]).Tag);
        _vm.RegisterNativePropertySetter("Control", "Tag", (_, args) =>
        {
            var state = State(args[0]);
            // The old tag is released before the new one is stored and retained. Releasing after
            // the assignment would release the new value instead. Assigning the same value again
            // releases it and then retains it, so its hold count stays balanced.
            ReleaseTag(state);
            state.Tag = args[1];
            RetainTag(state);
            // This raw setter bypasses RegisterPropertySetter, so it posts the state itself and
            // returns the argument as the expression result.
            PostControlState(state);
            return args[1];
        });
        RegisterProperty<string>("Control", "AccessibleName",
            state => state.AccessibleName, (state, value) => state.AccessibleName = value);
        RegisterProperty<string>("Control", "AccessibleHint",
            state => state.AccessibleHint, (state, value) => state.AccessibleHint = value);
        _vm.RegisterNativeProperty("Control", "Focused", (_, args) =>
            Value.Bool(State(args[0]).Focused));
        // SetFocus and ClearFocus share FocusControlFromVm and differ only in the flag. The
        // read-only Focused property reports the state's Focused field.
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

        RegisterProperty<string>("Button", "Text", state => state.Text,
            (state, value) => state.Text = value);
        _vm.RegisterNativeProperty("Button", "Borderless", (_, args) =>
            Value.Bool(State(args[0]).Borderless));
        RegisterPropertySetter("Button", "Borderless",
            (state, value) => state.Borderless = value.AsBool);
        _vm.RegisterNativeProperty("Button", "Symbol", (_, args) =>
            Value.Int(State(args[0]).Symbol));
        // The raw integer goes through SystemSymbolRegistry.Normalise before it is stored, so the
        // getter returns the normalised symbol and not the value the script passed.
        RegisterPropertySetter("Button", "Symbol",
            (state, value) => state.Symbol = SystemSymbolRegistry.Normalise((int)value.AsInt));
        _vm.RegisterNativeProperty("Button", "SymbolPosition", (_, args) =>
            Value.Int(State(args[0]).SymbolPosition));
        RegisterPropertySetter("Button", "SymbolPosition", (state, value) =>
        {
            var position = (int)value.AsInt;
            // Only values from 0 to MobileSymbolPositions.Maximum are accepted. Anything else
            // throws a script error and leaves the old position in place.
            if (position < 0 || position > MobileSymbolPositions.Maximum)
                throw Error("SymbolPosition must be Leading, Trailing, Above or Below.");
            state.SymbolPosition = position;
        });
        // A null TextColour means no colour was set, and the getter then reports
        // MobileTextColours.DefaultReport. The same pattern repeats for Label, TextField, TextArea
        // and SearchField.
        _vm.RegisterNativeProperty("Button", "TextColour", (_, args) =>
            Value.Colour(State(args[0]).TextColour ?? MobileTextColours.DefaultReport));
        RegisterPropertySetter("Button", "TextColour",
            (state, value) => state.TextColour = value.AsColour);
        RegisterProperty<string>("Label", "Text", state => state.Text,
            (state, value) => state.Text = value);
        _vm.RegisterNativeProperty("Label", "TextStyle", (_, args) =>
            Value.Int(State(args[0]).TextStyle));
        RegisterPropertySetter("Label", "TextStyle", (state, value) =>
        {
            var style = (int)value.AsInt;
            // The literal range 0 to 2 matches the three TextStyle members registered above: Body,
            // Headline and Caption.
            if (style is < 0 or > 2)
                throw Error("TextStyle must be Body, Headline or Caption.");
            state.TextStyle = style;
        });
        _vm.RegisterNativeProperty("Label", "TextAlignment", (_, args) =>
            Value.Int(State(args[0]).TextAlignment));
        RegisterPropertySetter("Label", "TextAlignment", (state, value) =>
        {
            var alignment = (int)value.AsInt;
            // Alignment has no enum module here. The accepted range is the literal 0 to 2, in the
            // order named in the message.
            if (alignment is < 0 or > 2)
                throw Error("TextAlignment must be Left, Centre or Right.");
            state.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("Label", "TextColour", (_, args) =>
            Value.Colour(State(args[0]).TextColour ?? MobileTextColours.DefaultReport));
        RegisterPropertySetter("Label", "TextColour",
            (state, value) => state.TextColour = value.AsColour);
        _vm.RegisterNativeProperty("Label", "Multiline", (_, args) =>
            Value.Bool(State(args[0]).Multiline));
        RegisterPropertySetter("Label", "Multiline",
            (state, value) => state.Multiline = value.AsBool);
        _vm.RegisterNativeProperty("TextField", "Text", (_, args) =>
            Value.Str(State(args[0]).TextBinding?.Value ?? State(args[0]).Text));
        _vm.RegisterNativePropertySetter("TextField", "Text", (_, args) =>
        {
            var state = State(args[0]);
            // The new text is cut to MaximumCharactersAllowed before it is stored or sent to the
            // binding. The setter still returns args[1], the text as the script gave it.
            var text = MobileTextFieldView.TruncateAtBoundary(
                args[1].AsString, state.MaximumCharactersAllowed);
            // With a binding, only binding.Set is called and no state is posted here. Without one,
            // the text is stored and PostControlState pushes it out.
            if (state.TextBinding is { } binding)
                binding.Set(text);
            else
            {
                state.Text = text;
                PostControlState(state);
            }

            return args[1];
        });
        RegisterProperty<string>("TextField", "PlaceholderText",
            state => state.PlaceholderText, (state, value) => state.PlaceholderText = value);
        _vm.RegisterNativeProperty("TextField", "TextColour", (_, args) =>
            Value.Colour(State(args[0]).TextColour ?? MobileTextColours.DefaultReport));
        RegisterPropertySetter("TextField", "TextColour",
            (state, value) => state.TextColour = value.AsColour);
        _vm.RegisterNativeProperty("TextField", "TextAlignment", (_, args) =>
            Value.Int(State(args[0]).TextAlignment));
        RegisterPropertySetter("TextField", "TextAlignment", (state, value) =>
        {
            var alignment = (int)value.AsInt;
            if (alignment is < 0 or > 2)
                throw Error("TextAlignment must be Left, Centre or Right.");
            state.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("TextField", "Password", (_, args) =>
            Value.Bool(State(args[0]).Password));
        RegisterPropertySetter("TextField", "Password",
            (state, value) => state.Password = value.AsBool);
        _vm.RegisterNativeProperty("TextField", "ReadOnly", (_, args) =>
            Value.Bool(State(args[0]).ReadOnly));
        RegisterPropertySetter("TextField", "ReadOnly",
            (state, value) => state.ReadOnly = value.AsBool);
        _vm.RegisterNativeProperty("TextField", "MaximumCharactersAllowed", (_, args) =>
            Value.Int(State(args[0]).MaximumCharactersAllowed));
        RegisterPropertySetter("TextField", "MaximumCharactersAllowed", (state, value) =>
        {
            var maximum = (int)value.AsInt;
            // Zero is accepted. Negative values throw before any field changes.
            if (maximum < 0)
                throw Error("MaximumCharactersAllowed must be zero or a positive number.");
            state.MaximumCharactersAllowed = maximum;
            // The stored text is cut with the same TruncateAtBoundary call the Text setter uses,
            // so lowering the limit also shortens text that is already there.
            state.Text = MobileTextFieldView.TruncateAtBoundary(state.Text, maximum);
            // A bound text is what the app reads, so it is cut the same way.
            if (state.TextBinding is { } binding) binding.Set(MobileTextFieldView.TruncateAtBoundary(binding.Value, maximum));
        });
        _vm.RegisterNativeProperty("TextField", "KeyboardType", (_, args) =>
            Value.Int(State(args[0]).KeyboardType));
        RegisterPropertySetter("TextField", "KeyboardType", (state, value) =>
        {
            var keyboardType = (int)value.AsInt;
            // Only values from 0 to MobileKeyboardTypes.Maximum are accepted, the range the
            // KeyboardType module publishes as named properties.
            if (keyboardType is < 0 or > MobileKeyboardTypes.Maximum)
                throw Error("KeyboardType must be a defined KeyboardType value.");
            state.KeyboardType = keyboardType;
        });
        _vm.RegisterNativeProperty("TextField", "ReturnKey", (_, args) =>
            Value.Int(State(args[0]).ReturnKey));
        RegisterPropertySetter("TextField", "ReturnKey", (state, value) =>
        {
            var returnKey = (int)value.AsInt;
            // ReturnKey is limited to the range that ReturnKeyType publishes: 0 to
            // MobileReturnKeys.Maximum.
            if (returnKey is < 0 or > MobileReturnKeys.Maximum)
                throw Error("ReturnKey must be a defined ReturnKeyType value.");
            state.ReturnKey = returnKey;
        });
        _vm.RegisterNativeProperty("TextField", "ClearOnReturn", (_, args) =>
            Value.Bool(State(args[0]).ClearOnReturn));
        RegisterPropertySetter("TextField", "ClearOnReturn",
            (state, value) => state.ClearOnReturn = value.AsBool);
        // TextArea repeats the TextField text logic: the bound value is preferred on read, the
        // text is truncated on write, and a write goes either to the binding or to the stored Text
        // plus a post.
        _vm.RegisterNativeProperty("TextArea", "Text", (_, args) =>
            Value.Str(State(args[0]).TextBinding?.Value ?? State(args[0]).Text));
        _vm.RegisterNativePropertySetter("TextArea", "Text", (_, args) =>
        {
            var state = State(args[0]);
            var text = MobileTextFieldView.TruncateAtBoundary(
                args[1].AsString, state.MaximumCharactersAllowed);
            if (state.TextBinding is { } binding)
                binding.Set(text);
            else
            {
                state.Text = text;
                PostControlState(state);
            }

            return args[1];
        });
        RegisterProperty<string>("TextArea", "PlaceholderText",
            state => state.PlaceholderText, (state, value) => state.PlaceholderText = value);
        // PreferredHeight reads and writes TextPreferredHeight as a double. The setter stores the
        // value with no range check and posts the state itself.
        _vm.RegisterNativeProperty("TextArea", "PreferredHeight", (_, args) =>
            Value.Dbl(State(args[0]).TextPreferredHeight));
        _vm.RegisterNativePropertySetter("TextArea", "PreferredHeight", (_, args) =>
        {
            var state = State(args[0]);
            state.TextPreferredHeight = args[1].AsDouble;
            PostControlState(state);
            return args[1];
        });
        _vm.RegisterNativeProperty("TextArea", "TextColour", (_, args) =>
            Value.Colour(State(args[0]).TextColour ?? MobileTextColours.DefaultReport));
        RegisterPropertySetter("TextArea", "TextColour",
            (state, value) => state.TextColour = value.AsColour);
        _vm.RegisterNativeProperty("TextArea", "TextAlignment", (_, args) =>
            Value.Int(State(args[0]).TextAlignment));
        RegisterPropertySetter("TextArea", "TextAlignment", (state, value) =>
        {
            var alignment = (int)value.AsInt;
            if (alignment is < 0 or > 2)
                throw Error("TextAlignment must be Left, Centre or Right.");
            state.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("TextArea", "ReadOnly", (_, args) =>
            Value.Bool(State(args[0]).ReadOnly));
        RegisterPropertySetter("TextArea", "ReadOnly",
            (state, value) => state.ReadOnly = value.AsBool);
        _vm.RegisterNativeProperty("TextArea", "MaximumCharactersAllowed", (_, args) =>
            Value.Int(State(args[0]).MaximumCharactersAllowed));
        // As with TextField, zero is a valid limit and negatives throw. Existing text is cut to
        // the new limit.
        RegisterPropertySetter("TextArea", "MaximumCharactersAllowed", (state, value) =>
        {
            var maximum = (int)value.AsInt;
            if (maximum < 0)
                throw Error("MaximumCharactersAllowed must be zero or a positive number.");
            state.MaximumCharactersAllowed = maximum;
            state.Text = MobileTextFieldView.TruncateAtBoundary(state.Text, maximum);
            // A bound text is what the app reads, so it is cut the same way.
            if (state.TextBinding is { } binding) binding.Set(MobileTextFieldView.TruncateAtBoundary(binding.Value, maximum));
        });
        // SearchField uses the same bound-value-first read and the same truncating write as the
        // other text controls.
        _vm.RegisterNativeProperty("SearchField", "Text", (_, args) =>
            Value.Str(State(args[0]).TextBinding?.Value ?? State(args[0]).Text));
        _vm.RegisterNativePropertySetter("SearchField", "Text", (_, args) =>
        {
            var state = State(args[0]);
            var text = MobileTextFieldView.TruncateAtBoundary(
                args[1].AsString, state.MaximumCharactersAllowed);
            if (state.TextBinding is { } binding)
                binding.Set(text);
            else
            {
                state.Text = text;
                PostControlState(state);
            }

            return args[1];
        });
        RegisterProperty<string>("SearchField", "PlaceholderText",
            state => state.PlaceholderText, (state, value) => state.PlaceholderText = value);
        _vm.RegisterNativeProperty("SearchField", "TextColour", (_, args) =>
            Value.Colour(State(args[0]).TextColour ?? MobileTextColours.DefaultReport));
        RegisterPropertySetter("SearchField", "TextColour",
            (state, value) => state.TextColour = value.AsColour);
        _vm.RegisterNativeProperty("SearchField", "TextAlignment", (_, args) =>
            Value.Int(State(args[0]).TextAlignment));
        RegisterPropertySetter("SearchField", "TextAlignment", (state, value) =>
        {
            var alignment = (int)value.AsInt;
            if (alignment is < 0 or > 2)
                throw Error("TextAlignment must be Left, Centre or Right.");
            state.TextAlignment = alignment;
        });
        _vm.RegisterNativeProperty("SearchField", "ReadOnly", (_, args) =>
            Value.Bool(State(args[0]).ReadOnly));
        RegisterPropertySetter("SearchField", "ReadOnly",
            (state, value) => state.ReadOnly = value.AsBool);
        // The script name HasClearButton is stored in the state field SearchHasClearButton.
        _vm.RegisterNativeProperty("SearchField", "HasClearButton", (_, args) =>
            Value.Bool(State(args[0]).SearchHasClearButton));
        RegisterPropertySetter("SearchField", "HasClearButton",
            (state, value) => state.SearchHasClearButton = value.AsBool);
        _vm.RegisterNativeProperty("SearchField", "MaximumCharactersAllowed", (_, args) =>
            Value.Int(State(args[0]).MaximumCharactersAllowed));
        RegisterPropertySetter("SearchField", "MaximumCharactersAllowed", (state, value) =>
        {
            var maximum = (int)value.AsInt;
            if (maximum < 0)
                throw Error("MaximumCharactersAllowed must be zero or a positive number.");
            state.MaximumCharactersAllowed = maximum;
            state.Text = MobileTextFieldView.TruncateAtBoundary(state.Text, maximum);
            // A bound text is what the app reads, so it is cut the same way.
            if (state.TextBinding is { } binding) binding.Set(MobileTextFieldView.TruncateAtBoundary(binding.Value, maximum));
        });
        // Clear writes an empty string directly, with no truncation, either through the binding or
        // to Text followed by a post. It returns Nothing, not the text.
        _vm.RegisterNativeMethod("SearchField", "Clear", 0, (_, args) =>
        {
            var state = State(args[0]);
            if (state.TextBinding is { } binding)
                binding.Set("");
            else
            {
                state.Text = "";
                PostControlState(state);
            }

            return Value.NothingValue;
        });
        RegisterProperty<string>("ToggleSwitch", "Text", state => state.Text,
            (state, value) => state.Text = value);
        // Checked prefers CheckedBinding's value and falls back to the stored Checked field.
        _vm.RegisterNativeProperty("ToggleSwitch", "Checked", (_, args) =>
            Value.Bool(State(args[0]).CheckedBinding?.Value ?? State(args[0]).Checked));
        _vm.RegisterNativePropertySetter("ToggleSwitch", "Checked", (_, args) =>
        {
            var state = State(args[0]);
            var value = args[1].AsBool;
            // A bound switch forwards the new value through binding.Set without posting. An
            // unbound switch stores it and posts the state.
            if (state.CheckedBinding is { } binding)
                binding.Set(value);
            else
            {
                state.Checked = value;
                PostControlState(state);
            }

            return args[1];
        });
        RegisterProperty<string>("Expander", "Text", state => state.Text,
            (state, value) => state.Text = value);
        // Expanded follows the same pattern through ExpandedBinding, storing in IsExpanded when
        // unbound.
        _vm.RegisterNativeProperty("Expander", "Expanded", (_, args) =>
            Value.Bool(State(args[0]).ExpandedBinding?.Value ?? State(args[0]).IsExpanded));
        _vm.RegisterNativePropertySetter("Expander", "Expanded", (_, args) =>
        {
            var state = State(args[0]);
            var value = args[1].AsBool;
            if (state.ExpandedBinding is { } binding)
                binding.Set(value);
            else
            {
                state.IsExpanded = value;
                PostControlState(state);
            }

            return args[1];
        });
        _vm.RegisterNativeProperty("Slider", "Value", (_, args) =>
            Value.Dbl(State(args[0]).ValueBinding?.Value ?? State(args[0]).SliderValue));
        _vm.RegisterNativePropertySetter("Slider", "Value", (_, args) =>
        {
            var state = State(args[0]);
            // The argument goes through ParseFinite and then the state's ClampSliderValue before
            // it is used. Both the binding and the stored field receive the result of
            // ClampSliderValue.
            var value = state.ClampSliderValue(ParseFinite(args[1]));
            if (state.ValueBinding is { } binding)
                binding.Set(value);
            else
            {
                state.SliderValue = value;
                PostControlState(state);
            }
            // Unlike most setters here, this one returns the value after ClampSliderValue, not
            // args[1], so the result of the assignment shows what was actually stored.
            return Value.Dbl(value);
        });
        _vm.RegisterNativeProperty("Slider", "Minimum", (_, args) =>
            Value.Dbl(State(args[0]).SliderMinimum));
        // Minimum and Maximum share SetSliderBound. The boolean chooses the bound: true for
        // Minimum, false for Maximum.
        RegisterPropertySetter("Slider", "Minimum", (state, value) =>
            SetSliderBound(state, ParseFinite(value), true));
        _vm.RegisterNativeProperty("Slider", "Maximum", (_, args) =>
            Value.Dbl(State(args[0]).SliderMaximum));
        RegisterPropertySetter("Slider", "Maximum", (state, value) =>
            SetSliderBound(state, ParseFinite(value), false));
        _vm.RegisterNativeProperty("ProgressBar", "Value", (_, args) =>
            Value.Dbl(State(args[0]).ProgressValue));
        // The progress value is parsed with ParseProgressFinite and passed through
        // ClampProgressValue before it is stored. ProgressBar has no binding, so the value always
        // goes to ProgressValue.
        RegisterPropertySetter("ProgressBar", "Value", (state, value) =>
            state.ProgressValue = state.ClampProgressValue(ParseProgressFinite(value)));
        _vm.RegisterNativeProperty("ProgressBar", "Minimum", (_, args) =>
            Value.Dbl(State(args[0]).ProgressMinimum));
        // Both progress bounds go through SetProgressBound, with true marking the minimum.
        RegisterPropertySetter("ProgressBar", "Minimum",
            (state, value) => SetProgressBound(state, ParseProgressFinite(value), true));
        _vm.RegisterNativeProperty("ProgressBar", "Maximum", (_, args) =>
            Value.Dbl(State(args[0]).ProgressMaximum));
        RegisterPropertySetter("ProgressBar", "Maximum",
            (state, value) => SetProgressBound(state, ParseProgressFinite(value), false));
        _vm.RegisterNativeProperty("ProgressBar", "Indeterminate", (_, args) =>
            Value.Bool(State(args[0]).ProgressIndeterminate));
        RegisterPropertySetter("ProgressBar", "Indeterminate",
            (state, value) => state.ProgressIndeterminate = value.AsBool);
        // TimeValue(state) builds the script value from the picker's current time. The Hour and
        // Minute getters read from Time(state) in the same way.
        _vm.RegisterNativeProperty("TimePicker", "SelectedTime", (_, args) =>
            TimeValue(State(args[0])));
        _vm.RegisterNativePropertySetter("TimePicker", "SelectedTime", (_, args) =>
        {
            var state = State(args[0]);
            // ExpectTime converts the argument and is given the property name, SelectedTime.
            var time = ExpectTime(args[1], "SelectedTime");
            // TimeChanged filters out writes that change nothing. A repeated time neither calls
            // Set on the binding nor posts the state, but the time is still returned.
            if (TimeChanged(state, time))
            {
                if (state.TimeBinding is { } binding)
                    binding.Set(time);
                else
                {
                    state.TimeValue = time;
                    PostControlState(state);
                }
            }

            // The result is rebuilt from the TimeSpan's Hours, Minutes and Seconds components
            // rather than returned as args[1].
            return Value.TimeValue(time.Hours,time.Minutes,time.Seconds);
        });

        _vm.RegisterNativeProperty("TimePicker", "Hour", (_, args) =>
            Value.Int(Time(State(args[0])).Hours));
        _vm.RegisterNativePropertySetter("TimePicker", "Hour", (_, args) =>
        {
            var state = State(args[0]);
            var current = Time(state);
            // Only the hour is replaced; minutes and seconds come from the current time. This line
            // has no range check, and TimeSpan carries overflow into days. At 10:30:00, setting
            // Hour to 25 gives one day, 01:30:00, so Hours reads 1 and the returned value is
            // 01:30:00.
            var time = new TimeSpan((int)args[1].AsInt,current.Minutes,current.Seconds);
            if (TimeChanged(state, time))
            {
                if (state.TimeBinding is { } binding)
                    binding.Set(time);
                else
                {
                    state.TimeValue = time;
                    PostControlState(state);
                }
            }

            return Value.TimeValue(time.Hours,time.Minutes,time.Seconds);
        });
        _vm.RegisterNativeProperty("TimePicker", "Minute", (_, args) =>
            Value.Int(Time(State(args[0])).Minutes));
        _vm.RegisterNativePropertySetter("TimePicker", "Minute", (_, args) =>
        {
            var state = State(args[0]);
            var current = Time(state);
            // Only the minute is replaced here. TimeSpan carries overflow into hours: at 10:00:00,
            // setting Minute to 75 gives 11:15:00.
            var time = new TimeSpan(current.Hours,(int)args[1].AsInt,current.Seconds);
            if (TimeChanged(state, time))
            {
                if (state.TimeBinding is { } binding)
                    binding.Set(time);
                else
                {
                    state.TimeValue = time;
                    PostControlState(state);
                }
            }

            return Value.TimeValue(time.Hours,time.Minutes,time.Seconds);
        });
        _vm.RegisterNativeProperty("TimePicker", "Use24HourClock", (_, args) =>
            Value.Bool(State(args[0]).TimeUse24HourClock));
        RegisterPropertySetter("TimePicker", "Use24HourClock",
            (state, value) => state.TimeUse24HourClock = value.AsBool);
        _vm.RegisterNativeProperty("TimePicker", "MinuteIncrement", (_, args) =>
            Value.Int(State(args[0]).TimeMinuteIncrement));
        RegisterPropertySetter("TimePicker", "MinuteIncrement", (state, value) =>
        {
            var increment = (int)value.AsInt;
            // Only the five listed increments pass. A value such as 20 throws and leaves
            // TimeMinuteIncrement unchanged.
            var valid = increment switch { 1 or 5 or 10 or 15 or 30 => true, _ => false };
            if (!valid)
                throw Error("MinuteIncrement must be 1, 5, 10, 15 or 30.");
            state.TimeMinuteIncrement = increment;
        });

        _vm.RegisterNativeProperty("DatePicker", "SelectedDate", (_, args) =>
            DateValue(State(args[0])));
        _vm.RegisterNativePropertySetter("DatePicker", "SelectedDate", (_, args) =>
        {
            var state = State(args[0]);
            // ExpectDate converts the argument. DateChanged then skips the write when the date is
            // the same, as TimeChanged does for the time picker.
            var date = ExpectDate(args[1], "SelectedDate");
            if (DateChanged(state, date))
            {
                if (state.DateBinding is { } binding)
                    binding.Set(date);
                else
                {
                    state.DateValue = date;
                    PostControlState(state);
                }
            }

            // The returned value is built as day, month, year from the converted date.
            return Value.DateValue(date.Day,date.Month,date.Year);
        });

        _vm.RegisterNativeProperty("ColourPicker", "SelectedColour", (_, args) =>
            Value.Colour(Colour(State(args[0]))));
        _vm.RegisterNativePropertySetter("ColourPicker", "SelectedColour", (_, args) =>
        {
            var state = State(args[0]);
            var colour = args[1].AsColour;
            // The comparison uses Colour(state), the effective current colour, so setting the
            // colour already shown does nothing except return args[1].
            if (Colour(state) != colour)
            {
                if (state.ColourBinding is { } binding)
                    binding.Set(colour);
                else
                {
                    state.ColourValue = colour;
                    PostControlState(state);
                }
            }

            return args[1];
        });
        RegisterPropertySetter("ColourPicker", "ShowAlpha",
            (state, value) => state.ColourShowAlpha = value.AsBool);
        _vm.RegisterNativeProperty("ColourPicker", "ShowAlpha", (_, args) =>
            Value.Bool(State(args[0]).ColourShowAlpha));
        _vm.RegisterNativeProperty("ColourPicker", "SelectedView", (_, args) =>
            Value.Int(State(args[0]).ColourView));
        RegisterPropertySetter("ColourPicker", "SelectedView", (state, value) =>
        {
            var view = (int)value.AsInt;
            // SelectedView accepts 0 to MobileColourPickerViews.Maximum, the values published by
            // the ColourPickerView module.
            if (view is < 0 or > MobileColourPickerViews.Maximum)
                throw Error("SelectedView must be Spectrum, Palette or Components.");
            state.ColourView = view;
        });
        _vm.RegisterNativeProperty("ColourPicker", "Palette", (_, args) =>
            Value.Int(State(args[0]).ColourPalette));
        RegisterPropertySetter("ColourPicker", "Palette", (state, value) =>
        {
            var palette = (int)value.AsInt;
            if (palette is < 0 or > MobileColourPickerPalettes.Maximum)
                throw Error("Palette must be a ColourPickerPalette value.");
            state.ColourPalette = palette;
        });

        // The selected index comes from Selection(state), not from a field read here.
        _vm.RegisterNativeProperty("ListBox", "SelectedRowIndex", (_, args) =>
            Value.Int(Selection(State(args[0]))));
        _vm.RegisterNativePropertySetter("ListBox", "SelectedRowIndex", (_, args) =>
        {
            var state = State(args[0]);
            var index = (int)args[1].AsInt;
            // Any index outside the rows becomes -1, meaning no selection. With 3 rows, setting 7
            // or -5 clears the selection. The returned value is re-read through Selection after
            // the set.
            var selectedRow = index < 0 || index >= state.ListRows.Count ? -1 : index;
            SetListSelection(state, selectedRow);
            return Value.Int(Selection(state));
        });
        _vm.RegisterNativeProperty("ListBox", "SelectedRowText", (_, args) =>
        {
            var state = State(args[0]);
            var selectedRow = Selection(state);
            // With no selection, or a stale index past the end of the rows, the text is an empty
            // string.
            return Value.Str(
                selectedRow >= 0 && selectedRow < state.ListRows.Count
                    ? state.ListRows[selectedRow]
                    : "");
        });
        _vm.RegisterNativeProperty("ListBox", "RowCount", (_, args) =>
            Value.Int(State(args[0]).ListRows.Count));
        _vm.RegisterNativeMethod("ListBox", "AddRow", 1, (_, args) =>
        {
            var state = State(args[0]);
            // ListRows is an array and is replaced as a whole. The row is appended to a copy,
            // which is then stored back.
            var rows = new List<string>(state.ListRows);
            rows.Add(args[1].AsString);
            state.ListRows = rows.ToArray();
            // The tag and icon lists run parallel to the rows by index. Each new row gets a
            // Nothing entry in both, so index n always refers to the same row in all three.
            state.ListRowTags.Add(Value.NothingValue);
            state.ListRowIcons.Add(Value.NothingValue);
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "InsertRow", 2, (_, args) =>
        {
            var state = State(args[0]);
            var index = (int)args[1].AsInt;
            // Insertion allows index == count, which appends, so the message shows the inclusive
            // range 0...count. For 4 rows, 0 to 4 are valid.
            if (index < 0 || index > state.ListRows.Count)
                throw Error($"Row index {index} is outside 0...{state.ListRows.Count}.");
            var rows = new List<string>(state.ListRows);
            rows.Insert(index, args[2].AsString);
            state.ListRows = rows.ToArray();
            // Nothing placeholders go in at the same index as the row, which shifts later tags and
            // icons in step with their rows.
            state.ListRowTags.Insert(index,Value.NothingValue);
            state.ListRowIcons.Insert(index,Value.NothingValue);
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "RemoveRow", 1, (_, args) =>
        {
            var state = State(args[0]);
            var index = (int)args[1].AsInt;
            if (index < 0 || index >= state.ListRows.Count)
                throw Error($"Row index {index} is outside 0..<{state.ListRows.Count}.");
            var rows = new List<string>(state.ListRows);
            rows.RemoveAt(index);
            state.ListRows = rows.ToArray();
            // The tag and icon lists may be shorter than the rows, so each is touched only when it
            // has an entry at this index. The owned values are released before the entry is
            // removed.
            if (index < state.ListRowTags.Count)
            {
                ReleaseOwnedRowValues(state,index);
                state.ListRowTags.RemoveAt(index);
            }
            if (index < state.ListRowIcons.Count)
            {
                ReleaseRowIcon(state,index);
                state.ListRowIcons.RemoveAt(index);
            }
            // The selection is adjusted to match the removal. With 5 rows and row 3 selected,
            // removing row 1 moves the selection to 2, removing row 3 clears it to -1, and
            // removing row 4 leaves it at 3.
            var selected = Selection(state);
            if (selected == index)
                SetListSelection(state, -1);
            else if (selected > index)
                SetListSelection(state, selected - 1);
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "RemoveAllRows", 0, (_, args) =>
        {
            var state = State(args[0]);
            state.ListRows = Array.Empty<string>();
            // Every tag and icon is released while the lists still hold them, and only then
            // cleared. Clearing first would leave nothing to release.
            for(var index=0;index<state.ListRowTags.Count;index++)
                ReleaseOwnedRowValues(state,index);
            state.ListRowTags.Clear();
            for(var index=0;index<state.ListRowIcons.Count;index++)
                ReleaseRowIcon(state,index);
            state.ListRowIcons.Clear();
            // Row details are reset to an empty array along with the rows, and the selection is
            // cleared.
            state.ListRowDetails = Array.Empty<MobileListRowSnapshot>();
            SetListSelection(state, -1);
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "RowTextAt", 1, (_, args) =>
        {
            var state = State(args[0]);
            var index = (int)args[1].AsInt;
            // Reading needs an existing row: the range is 0..<count, so for 4 rows the valid
            // indexes are 0 to 3.
            if (index < 0 || index >= state.ListRows.Count)
                throw Error($"Row index {index} is outside 0..<{state.ListRows.Count}.");
            return Value.Str(state.ListRows[index]);
        });
        _vm.RegisterNativeMethod("ListBox", "SetRowText", 2, (_, args) =>
        {
            var state = State(args[0]);
            var index = (int)args[1].AsInt;
            if (index < 0 || index >= state.ListRows.Count)
                throw Error($"Row index {index} is outside 0..<{state.ListRows.Count}.");
            var rows = new List<string>(state.ListRows);
            rows[index] = args[2].AsString;
            state.ListRows = rows.ToArray();
            // Changing a row's text resets ListRowDetails to an empty array.
            state.ListRowDetails = Array.Empty<MobileListRowSnapshot>();
            return Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "RowTag", 1, (_, args) =>
        {
            var state = State(args[0]);
            var index = (int)args[1].AsInt;
            if (index < 0 || index >= state.ListRows.Count)
                throw Error($"Row index {index} is outside 0..<{state.ListRows.Count}.");
            // The index is checked against the rows, but the tag list may be shorter. A row with
            // no tag entry returns Nothing instead of throwing.
            return index < state.ListRowTags.Count
                ? state.ListRowTags[index]
                : Value.NothingValue;
        });
        _vm.RegisterNativeMethod("ListBox", "SetRowTag", 2, (_, args) =>
        {
            var state = State(args[0]);
            // Values owned at this index are released first, then the new tag is retained, and
            // only after that does SetRowTagForVm store it, so the stored tag is always retained.
            ReleaseOwnedRowValues(state,(int)args[1].AsInt);
            RetainValueForNativeStorage(args[2]);
            SetRowTagForVm(state,(int)args[1].AsInt,args[2]);
            return Value.NothingValue;
        });
        // The popup menu runtime receives the Control base and the selection and construction
        // helpers, so it builds its classes on the same machinery.
        RegisterPopupMenuRuntime(control,NewControl,
            Selection,SetSelection,SetListSelection);

        // Image returns the stored script value: a Picture object or Nothing.
        _vm.RegisterNativeProperty("ImageViewer", "Image", (_, args) => State(args[0]).Image);
        _vm.RegisterNativePropertySetter("ImageViewer", "Image", (_, args) =>
        {
            var state = State(args[0]);
            var image = args[1];
            // The check goes by runtime assignability to Picture, so subclasses of Picture are
            // accepted. Any other value throws before the old image is touched.
            if (!image.IsNothing && !(image.IsObject && _vm.IsRuntimeTypeAssignableTo(
                    image.AsObject.Class.Name,"Picture")))
                throw Error("ImageViewer.Image requires a Picture or Nothing.");
            // The previous image is released before it is replaced and the new one retained after,
            // mirroring the Tag setter. Nothing is never retained or released.
            if (!state.Image.IsNothing)
                _vm.ReleaseValueFromNativeStorage(state.Image);
            state.Image = image;
            if (!image.IsNothing)
                _vm.RetainValueForNativeStorage(image);
            // The payload is rebuilt from the new image on every assignment. Nothing clears it to
            // null, and only then is the state posted.
            state.ImagePayload = image.IsNothing ? null : CreateImagePayload(image);
            PostControlState(state);
            return image;
        });
        _vm.RegisterNativeProperty("ImageViewer", "Stretch", (_, args) =>
            Value.Int(State(args[0]).ImageStretch));
        RegisterPropertySetter("ImageViewer", "Stretch", (state, value) =>
        {
            var stretch = (int)value.AsInt;
            // Stretch is limited to 0 through MobileImageStretch.Maximum, matching the
            // ImageStretch module values.
            if (stretch is < 0 or > MobileImageStretch.Maximum)
                throw Error("Stretch must be an ImageStretch value.");
            state.ImageStretch = stretch;
        });
        _vm.RegisterNativeProperty("ImageViewer", "ImageAlignment", (_, args) =>
            Value.Int(State(args[0]).ImageAlignment));
        RegisterPropertySetter("ImageViewer", "ImageAlignment", (state, value) =>
        {
            var alignment = (int)value.AsInt;
            // Alignment is limited to 0 through MobileImageAlignment.Maximum. Out-of-range values
            // throw and leave the current alignment unchanged.
            if (alignment is < 0 or > MobileImageAlignment.Maximum)
                throw Error("ImageAlignment must be an ImageAlignment value.");
            state.ImageAlignment = alignment;
        });
        RegisterProperty<string>("ImageViewer", "AlternativeText",
            state => state.AlternativeText,
            (state, value) => state.AlternativeText = value);
    }
}
