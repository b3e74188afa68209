/*
 * Adapts Avalonia input controls (a single-line text field, a multi-line text area, a search box
 * and a toggle switch) to the mobile control-adapter contract. Each view takes its ids and initial
 * state from a binding, then receives later visual state through ApplyState and a text scale token
 * through ApplyTypography. Value changes leave through TextObserved or CheckedObserved. When a
 * value arrives from the VM with a revision, a flag is set around the assignment so the resulting
 * observation carries that revision, and the receiver can tell an echo from a user edit. The text
 * field and search box also raise ReturnRequested, and the field suppresses repeats while Enter is
 * held and turns newline-only text input into a Return request. The switch's pointer handlers are
 * empty, so user toggling comes from Space, Enter or ToggleNative.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Cupertino.Controls;

namespace Telsaren.StdLib.Mobile
{
    /// <summary>
    /// Single-line field: Enter and newline input become Return requests instead of text, and on
    /// platforms where a soft Return dismisses the keyboard the input method can be re-asserted
    /// afterwards.
    /// </summary>
    public sealed class MobileTextFieldView : TextBox, IMobileControlAdapter
    {
        /// <summary>
        /// The root that holds the tunnelling key-up handler while attached, kept so the same root
        /// can be unsubscribed on detach.
        /// </summary>
        private TopLevel _keyboardRoot;
        /// <summary>
        /// Only read by ClearOnReturnHint; the clear itself happens when a caller invokes
        /// ClearAcceptedReturn.
        /// </summary>
        private bool _clearOnReturn;
        /// <summary>
        /// True only inside ClearAcceptedReturn, so HandleTextChanged drops the change that
        /// clearing produces.
        /// </summary>
        private bool _clearingAfterReturn;
        /// <summary>
        /// Zero or negative means no cap; a positive value makes CoerceText create and route
        /// through a MobileTextLimit.
        /// </summary>
        private int _maximumCharacters;
        // Set while a tagged text from the VM is applied, so the observation carries its revision.
        private bool _applyingTaggedText;
        /// <summary>
        /// Created lazily on the first coercion with a positive cap; once created it stays, so
        /// later coercions go through it even if a later state sets the cap back to zero.
        /// </summary>
        private MobileTextLimit _textLimit;
        /// <summary>
        /// Revision of the latest tagged text; reported only while _applyingTaggedText is set.
        /// </summary>
        private long _echoRevision;
        /// <summary>
        /// Set by ScheduleKeyboardReassert and cleared by ReassertKeyboardSession, so the posted
        /// callback and a pointer press together perform at most one re-assertion per arming.
        /// </summary>
        private bool _keyboardReassertArmed;

        /// <summary>
        /// Raised for each Text change except the clear after an accepted Return; a null Text is
        /// reported as an empty string.
        /// </summary>
        public event Action<MobileTextFieldTextObservation> TextObserved;
        /// <summary>
        /// Raised by a first Enter key-down or by separator-only text input, in both cases only
        /// while enabled and editable.
        /// </summary>
        public event Action<MobileTextFieldReturnSource> ReturnRequested;

        public Guid ControlId { get; }

        public Guid LayoutId { get; }

        public MobileInputSourceKind Source => MobileInputSourceKind.TextField;

        Control IMobileControlAdapter.View => this;

        public bool InteractionAllowed => IsEnabled && IsVisible;

        /// <summary>
        /// Enter is added on its first key-down and removed on key-up from the field or the root;
        /// while present, auto-repeat key-downs raise no further Return requests.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<Key> _heldKeys = new System.Collections.Generic.HashSet<Key>();
        /// <summary>
        /// Raw keyboard-type code from state; here it only feeds WantsDoneAccessory.
        /// </summary>
        private int _keyboardType = 0;
        /// <summary>
        /// Raw return-key code from state, passed through unchanged as ReturnKeyHint.
        /// </summary>
        private int _returnKey = 0;

        public int ReturnKeyHint => _returnKey;

        public bool ClearOnReturnHint => _clearOnReturn;

        /// <summary>
        /// True only for an enabled, editable field whose keyboard type MobileKeyboardTypes classes
        /// as a keypad.
        /// </summary>
        public bool WantsDoneAccessory => IsEnabled && !IsReadOnly && MobileKeyboardTypes.IsKeypad(_keyboardType);

        public MobileTextFieldView(MobileControlViewBinding binding)
        {
            ArgumentNullException.ThrowIfNull(binding);
            ControlId = binding.ControlId;
            LayoutId = binding.LayoutId;
            VerticalContentAlignment = VerticalAlignment.Center;
            // Starts from the empty scale token until ApplyTypography supplies one.
            FontSize = MobileTypography.Size(0, "");
            // Assigned before the PropertyChanged handler is attached, so the initial text
            // produces no TextObserved.
            Text = binding.State.Text;
            PropertyChanged += (_, change) =>
            {
                if (change.Property == TextProperty) HandleTextChanged();
            };
            ((IMobileControlAdapter)this).ApplyState(binding.State);
        }

        /// <summary>
        /// Makes this subclass use the stock TextBox style and template.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(TextBox);

        void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
        {
            PlaceholderText = state.PlaceholderText;
            // Password mode masks with a bullet and disables the input method; '\0' turns masking
            // off. ReassertKeyboardSession later re-derives input-method enablement from
            // PasswordChar, so the two must stay consistent.
            PasswordChar = state.Password ? '●' : '\0';
            InputMethod.SetIsInputMethodEnabled(this, !state.Password);
            IsReadOnly = state.ReadOnly;
            // Storing a new cap does not re-coerce the current text; it applies from the next Text
            // assignment.
            _maximumCharacters = state.MaximumCharactersAllowed;
            _keyboardType = state.KeyboardType;
            _returnKey = state.ReturnKey;
            _clearOnReturn = state.ClearOnReturn;
            // Codes 1 and 2 select centre and right; any other value, including 0, falls back to
            // left.
            TextAlignment = state.TextAlignment switch
            {
                1 => Avalonia.Media.TextAlignment.Center,
                2 => Avalonia.Media.TextAlignment.Right,
                _ => Avalonia.Media.TextAlignment.Left
            };
            MobileLabelView.ApplyTextColour(this, TextBox.ForegroundProperty, state.TextColour);
            IsEnabled = state.Enabled;
            IsVisible = state.Visible;
            MobileLabelView.ApplyAccessibility(this, state);
            // Only a state carrying a TextRevision rewrites Text; an untagged state leaves the
            // user's current text as it is.
            if (state.TextRevision is { } tagged) ApplyTaggedText(state.Text, tagged);
        }

        public void PreviewTextColour(long? colour) => MobileLabelView.ApplyTextColour(this, TextBox.ForegroundProperty, colour);

        void IMobileControlAdapter.ApplyTypography(string textScaleToken)
        {
            FontSize = MobileTypography.Size(0, textScaleToken);
        }

        /// <summary>
        /// Applies a text carrying a VM revision; the resulting observation reports that revision.
        /// </summary>
        public void ApplyTaggedText(string text, long revision)
        {
            // The flag and revision are set before assigning, because the property change and its
            // observation happen synchronously inside the assignment; finally clears the flag even
            // if coercion throws, so later user edits are not labelled with this revision.
            _applyingTaggedText = true;
            _echoRevision = revision;
            try { Text = text; }
            finally { _applyingTaggedText = false; }
        }

        private void HandleTextChanged()
        {
            // Checked first so the clear after an accepted Return is never reported, even when
            // subscribers exist.
            if (_clearingAfterReturn) return;
            if (TextObserved == null) return;
            // Example: ApplyTaggedText("abc", 7) reports ("abc", 7); a keystroke that then yields
            // "abcd" reports ("abcd", null).
            TextObserved(new MobileTextFieldTextObservation(Text ?? "", _applyingTaggedText ? _echoRevision : (long?)null));
        }

        // A non-zero maximumCharactersAllowed coerces through the text limit before the base coercion;
        // zero keeps the base coercion only.
        protected override string CoerceText(string value)
        {
            // With a cap of 0 and no limit yet created, the method falls straight through to the
            // base coercion.
            bool cap = _maximumCharacters > 0;
            if (cap && _textLimit == null) _textLimit = new MobileTextLimit(this);
            if (_textLimit == null) return base.CoerceText(value);
            var coerced = _textLimit.Coerce(value, _maximumCharacters);
            // When the limited value equals the current Text it is returned as is, without the
            // base coercion; any other value still passes through base.CoerceText.
            return coerced == Text ? coerced : base.CoerceText(coerced);
        }

        /// <summary>Clears the text after an accepted Return without reporting the change.</summary>
        internal void ClearAcceptedReturn()
        {
            // Assigning "" still runs CoerceText and raises PropertyChanged; only the observation
            // is suppressed.
            _clearingAfterReturn = true;
            try { Text = ""; }
            finally { _clearingAfterReturn = false; }
        }

        /// <summary>
        /// Test/host seam: whether a handled soft Return dismisses the keyboard. Defaults to iOS.
        /// </summary>
        internal static Func<bool> SoftReturnDismissesKeyboardOverride { get; set; }
        /// <summary>
        /// The override, when set, decides; otherwise the result is true only when running on iOS.
        /// </summary>
        private static bool SoftReturnDismissesKeyboard() => SoftReturnDismissesKeyboardOverride?.Invoke() ?? OperatingSystem.IsIOS();

        /// <summary>Number of keyboard session re-assertions performed.</summary>
        internal int KeyboardReassertions { get; private set; }

        /// <summary>Arms a keyboard re-assertion and runs it on a later dispatcher tick.</summary>
        internal void ScheduleKeyboardReassert()
        {
            // Where a soft Return does not dismiss the keyboard, nothing is armed or posted.
            if (!SoftReturnDismissesKeyboard()) return;
            _keyboardReassertArmed = true;
            // Posted at Input priority so it runs after the current input handling; the check
            // inside skips the work if a pointer press already consumed the arming.
            Avalonia.Threading.Dispatcher.UIThread.Post(
                () => { if (_keyboardReassertArmed) ReassertKeyboardSession(); },
                Avalonia.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Detaches and reattaches the input method while this field still holds focus.
        /// No-op for a field that lost focus.
        /// </summary>
        internal void ReassertKeyboardSession()
        {
            // Disarmed first, so a pending post or a later pointer press will not repeat the work
            // even when the focus check below returns early.
            _keyboardReassertArmed = false;
            var topLevel = TopLevel.GetTopLevel(this);
            // Re-asserting only while this field holds focus prevents the keyboard from being
            // reopened for a field the user has left.
            if (topLevel?.FocusManager?.GetFocusedElement() != (object)this) return;
            KeyboardReassertions++;
            // Turning the input method off and back on restarts the session; it is re-enabled only
            // when the text is unmasked, matching ApplyState.
            InputMethod.SetIsInputMethodEnabled(this, false);
            InputMethod.SetIsInputMethodEnabled(this, PasswordChar == '\0');
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            // A tap on the field before the posted callback runs performs the re-assertion
            // immediately and disarms it.
            if (_keyboardReassertArmed) ReassertKeyboardSession();
        }

        /// <summary>
        /// Truncates to the limit in UTF-16 units without separating a surrogate pair:
        /// a trailing lone high surrogate backs off one unit.
        /// </summary>
        public static string TruncateAtBoundary(string text, int limit)
        {
            // A limit of 0 or less means no cap. Example: "ab" followed by a surrogate pair has
            // length 4; with limit 3, text[2] is a high surrogate, so cut backs off to 2 and "ab"
            // is returned.
            if (limit <= 0 || text.Length <= limit) return text;
            int cut = Math.Min(limit, text.Length);
            if (cut > 0 && char.IsHighSurrogate(text[cut - 1])) cut--;
            return text.Substring(0, cut);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter is intercepted only when the field is enabled, editable and single-line;
            // otherwise it reaches the base TextBox.
            if (e.Key == Key.Enter && IsEnabled && !IsReadOnly && !AcceptsReturn)
            {
                // Add returns false while Enter is already held, so a repeat key-down is swallowed
                // by the return below without a second request; the base never sees an intercepted
                // Enter.
                if (_heldKeys.Add(e.Key))
                {
                    e.Handled = true;
                    ReturnRequested?.Invoke(MobileTextFieldReturnSource.Key);
                }
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Removing Enter here and in OnRootKeyUp releases it whichever element receives the
            // key-up.
            if (e.Key == Key.Enter) _heldKeys.Remove(e.Key);
            base.OnKeyUp(e);
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            _keyboardRoot = TopLevel.GetTopLevel(this);
            // Tunnel routing with handledEventsToo lets the root see Enter key-up even when
            // another element handles it or focus has moved.
            _keyboardRoot?.AddHandler(InputElement.KeyUpEvent, OnRootKeyUp, RoutingStrategies.Tunnel, handledEventsToo: true);
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            _keyboardRoot?.RemoveHandler(InputElement.KeyUpEvent, OnRootKeyUp);
            _keyboardRoot = null;
            // Key-up may never arrive after detachment, so held keys are forgotten to avoid
            // blocking the next Enter.
            _heldKeys.Clear();
            base.OnDetachedFromVisualTree(e);
        }

        private void OnRootKeyUp(object sender, KeyEventArgs e)
        {
            // The field may not see its own Enter key-up; release it whenever the root hears it.
            if (e.Key == Key.Enter) _heldKeys.Remove(e.Key);
        }

        protected override void OnTextInput(TextInputEventArgs e)
        {
            string text = e.Text ?? "";
            // Input with no carriage return or line feed takes the normal TextBox path.
            if (!text.Contains('\n') && !text.Contains('\r'))
            {
                base.OnTextInput(e);
                return;
            }

            // A separator-only input is a Return request; other input is inserted with its separators removed.
            e.Handled = true;
            // Example: "\r\n" trims to empty and becomes a Return request. When disabled or
            // read-only the input is still handled, and the literal below is empty, so nothing
            // happens.
            if (IsEnabled && !IsReadOnly && text.Trim('\r', '\n').Length == 0)
            {
                ReturnRequested?.Invoke(MobileTextFieldReturnSource.Key);
                return;
            }

            // Example: "a\r\nb" becomes "ab", which replaces the selection as one insertion.
            string literal = text.Replace("\r\n", "\n").Replace("\r", "").Replace("\n", "");
            if (literal.Length == 0 || IsReadOnly || !IsEnabled) return;
            string current = Text ?? "";
            // The selection may run backwards, so start and end are normalised before slicing.
            int start = Math.Min(SelectionStart, SelectionEnd);
            int end = Math.Max(SelectionStart, SelectionEnd);
            // The Text assignment goes through CoerceText and raises TextObserved with no
            // revision; the caret is then placed after the inserted text.
            Text = current[..start] + literal + current[end..];
            CaretIndex = start + literal.Length;
        }
    }

    /// <summary>
    /// Multi-line text box with a fixed, clamped height; it shares the field's tagged-text echo and
    /// cap but has no Return event.
    /// </summary>
    public sealed class MobileTextAreaView : TextBox, IMobileControlAdapter
    {
        private int _maximumCharacters;
        // Tagged-text echo and character limit work as in MobileTextFieldView.
        private bool _applyingTaggedText;
        private MobileTextLimit _textLimit;
        private long _echoRevision;

        public event Action<MobileTextFieldTextObservation> TextObserved;

        public Guid ControlId { get; }

        public Guid LayoutId { get; }

        public MobileInputSourceKind Source => MobileInputSourceKind.TextField;

        Control IMobileControlAdapter.View => this;

        public bool InteractionAllowed => IsEnabled && IsVisible;

        /// <summary>
        /// Holds the clamped preferred height; 110 until the first ApplyState.
        /// </summary>
        private double _preferredHeight = 110d;

        public MobileTextAreaView(MobileControlViewBinding binding)
        {
            ArgumentNullException.ThrowIfNull(binding);
            ControlId = binding.ControlId;
            LayoutId = binding.LayoutId;
            // With AcceptsReturn, the base TextBox inserts newlines itself; this view defines no
            // Return request.
            AcceptsReturn = true;
            TextWrapping = TextWrapping.Wrap;
            VerticalContentAlignment = VerticalAlignment.Top;
            FontSize = MobileTypography.Size(0, "");
            // Assigned before the PropertyChanged handler exists, so the initial text is not
            // observed.
            Text = binding.State.Text;
            PropertyChanged += (_, change) =>
            {
                if (change.Property == TextProperty) HandleTextChanged();
            };
            ((IMobileControlAdapter)this).ApplyState(binding.State);
        }

        protected override Type StyleKeyOverride => typeof(TextBox);

        void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
        {
            PlaceholderText = state.PlaceholderText;
            IsReadOnly = state.ReadOnly;
            _maximumCharacters = state.MaximumCharactersAllowed;
            TextAlignment = state.TextAlignment switch
            {
                1 => Avalonia.Media.TextAlignment.Center,
                2 => Avalonia.Media.TextAlignment.Right,
                _ => Avalonia.Media.TextAlignment.Left
            };
            MobileLabelView.ApplyTextColour(this, TextBox.ForegroundProperty, state.TextColour);
            IsEnabled = state.Enabled;
            IsVisible = state.Visible;
            MobileLabelView.ApplyAccessibility(this, state);
            // The preferred height is clamped to 44..1024 and fixes the control's height.
            double h = Math.Clamp(state.TextPreferredHeight, 44.0, 1024.0);
            _preferredHeight = h;
            MinHeight = h;
            MaxHeight = h;
            // As in the field, only a state with a TextRevision replaces the user's text.
            if (state.TextRevision is { } tagged) ApplyTaggedText(state.Text, tagged);
        }

        public void PreviewTextColour(long? colour) => MobileLabelView.ApplyTextColour(this, TextBox.ForegroundProperty, colour);

        void IMobileControlAdapter.ApplyTypography(string textScaleToken) => FontSize = MobileTypography.Size(0, textScaleToken);

        public void ApplyTaggedText(string text, long revision)
        {
            _applyingTaggedText = true;
            _echoRevision = revision;
            try { Text = text; }
            finally { _applyingTaggedText = false; }
        }

        /// <summary>
        /// There is no clear-after-Return flag here, so every Text change with a subscriber is
        /// reported.
        /// </summary>
        private void HandleTextChanged()
        {
            if (TextObserved == null) return;
            TextObserved(new MobileTextFieldTextObservation(Text ?? "", _applyingTaggedText ? _echoRevision : (long?)null));
        }

        // Same coercion as MobileTextFieldView.CoerceText.
        protected override string CoerceText(string value)
        {
            bool cap = _maximumCharacters > 0;
            if (cap && _textLimit == null) _textLimit = new MobileTextLimit(this);
            if (_textLimit == null) return base.CoerceText(value);
            var coerced = _textLimit.Coerce(value, _maximumCharacters);
            return coerced == Text ? coerced : base.CoerceText(coerced);
        }
    }

    /// <summary>
    /// Anchored search box whose inner text box comes from the template; state received before the
    /// template exists is kept and applied to the parts once they appear.
    /// </summary>
    public sealed class MobileSearchFieldView : CupertinoSearchView, IMobileControlAdapter
    {
        /// <summary>
        /// Template part; null until OnApplyTemplate finds it, and ApplyPartsState and
        /// UpdateCancelVisibility do nothing for a missing part.
        /// </summary>
        private TextBox _field;
        private MobileTextLimit _fieldTextLimit;
        private Button _cancel;
        /// <summary>
        /// Latest state, kept so a template applied later can still be styled.
        /// </summary>
        private MobileControlVisualState _latest;
        private long? _textColour;
        private int _maximumCharacters;
        private bool _applyingTaggedText;
        /// <summary>
        /// True while HandleTextChanged writes truncated text, so the nested change it causes is
        /// ignored.
        /// </summary>
        private bool _clamping;
        private long _echoRevision;

        public event Action<MobileTextFieldTextObservation> TextObserved;
        public event Action ReturnRequested;
        public event Action ClearRequested;

        public Guid ControlId { get; }

        public Guid LayoutId { get; }

        public MobileInputSourceKind Source => MobileInputSourceKind.TextField;

        Control IMobileControlAdapter.View => this;

        public bool InteractionAllowed => IsEnabled && IsVisible;

        protected override Type StyleKeyOverride => typeof(CupertinoSearchView);

        private bool _hasClearButton = true;
        /// <summary>
        /// Kept so ApplyPartsState can give a new field the current font size.
        /// </summary>
        private string _appliedTextScaleToken = "";

        public MobileSearchFieldView(MobileControlViewBinding binding)
        {
            ArgumentNullException.ThrowIfNull(binding);
            ControlId = binding.ControlId;
            LayoutId = binding.LayoutId;
            DisplayMode = CupertinoSearchDisplayMode.Anchored;
            // Equal minimum and maximum fix the height at 44.
            MinHeight = 44;
            MaxHeight = 44;
            // Set before the handler is attached, so the initial text is not observed.
            Text = binding.State.Text;
            PropertyChanged += (_, change) =>
            {
                // Reads the new value from the change event; a null value is treated as empty.
                if (change.Property == CupertinoSearchView.TextProperty) HandleTextChanged(change.NewValue as string ?? "");
            };
            // A submitted search raises ReturnRequested, which carries no source argument here.
            SearchSubmitted += (_, _) => ReturnRequested?.Invoke();
            ((IMobileControlAdapter)this).ApplyState(binding.State);
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            // The old button is unsubscribed before the template is replaced, so a discarded
            // button cannot keep raising ClearRequested.
            if (_cancel != null) _cancel.Click -= OnCancelClicked;
            base.OnApplyTemplate(e);
            _field = e.NameScope.Find<TextBox>("PART_Field");
            _fieldTextLimit = null; // new template instance: the limit re-attaches to the new field.
            _cancel = e.NameScope.Find<Button>("PART_CancelButton");

            // The results list and the empty presenter are not used.
            if (e.NameScope.Find<ListBox>("PART_Results") is ListBox results) results.IsVisible = false;
            if (e.NameScope.Find<ContentPresenter>("PART_Empty") is ContentPresenter empty) empty.IsVisible = false;

            if (_cancel != null)
            {
                // Removed from the tab order; the button is meant to be tapped.
                _cancel.IsTabStop = false;
                _cancel.Click += OnCancelClicked;
            }

            // New parts start unstyled, so the stored state and visibility are re-applied to them.
            ApplyPartsState();
            UpdateCancelVisibility();
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            // Text is not changed here; the button only raises ClearRequested.
            ClearRequested?.Invoke();
        }

        void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
        {
            _latest = state;
            _textColour = state.TextColour;
            _maximumCharacters = state.MaximumCharactersAllowed;
            _hasClearButton = state.HasClearButton;
            IsEnabled = state.Enabled;
            IsVisible = state.Visible;
            MobileLabelView.ApplyAccessibility(this, state);
            // Styles the parts now if the template exists; otherwise OnApplyTemplate does it
            // later.
            ApplyPartsState();
            if (state.TextRevision is { } tagged) ApplyTaggedText(state.Text, tagged);
            // Runs after any tagged text, so the cancel button reflects both the new state and the
            // new text.
            UpdateCancelVisibility();
        }

        private void ApplyPartsState()
        {
            // Before the template or the first state there is nothing to style.
            if (_field == null || _latest == null) return;
            bool cap = _maximumCharacters > 0;
            // The limit is created lazily for the current field and dropped in OnApplyTemplate, so
            // it never refers to a stale field.
            if (cap && _fieldTextLimit == null) _fieldTextLimit = new MobileTextLimit(_field);
            MobileLabelView.ApplyTextColour(_field, TextBox.ForegroundProperty, _textColour);
            _field.PlaceholderText = _latest.PlaceholderText;
            _field.IsReadOnly = _latest.ReadOnly;
            _field.TextAlignment = _latest.TextAlignment switch
            {
                1 => Avalonia.Media.TextAlignment.Center,
                2 => Avalonia.Media.TextAlignment.Right,
                _ => Avalonia.Media.TextAlignment.Left
            };
            _field.FontSize = MobileTypography.Size(0, _appliedTextScaleToken);
        }

        public void PreviewTextColour(long? colour)
        {
            // Stored as well, so a later template re-applies the previewed colour.
            _textColour = colour;
            if (_field != null) MobileLabelView.ApplyTextColour(_field, TextBox.ForegroundProperty, colour);
        }

        void IMobileControlAdapter.ApplyTypography(string textScaleToken)
        {
            // Stored so a field created by a later template also gets the size.
            _appliedTextScaleToken = textScaleToken;
            if (_field != null) _field.FontSize = MobileTypography.Size(0, textScaleToken);
        }

        public void ApplyTaggedText(string text, long revision)
        {
            _applyingTaggedText = true;
            _echoRevision = revision;
            try { Text = text; }
            finally { _applyingTaggedText = false; }
        }

        public void FocusField() => _field?.Focus();

        public bool FieldIsFocused => _field?.IsFocused == true;

        /// <summary>
        /// Reads the view's Text, not the inner field's.
        /// </summary>
        public string FieldText => Text ?? "";

        public string PlaceholderText => _field?.PlaceholderText ?? "";

        private void HandleTextChanged(string text)
        {
            // Ignores the change raised by the truncating assignment below.
            if (_clamping) return;
            // Text above the cap is truncated, then re-read, so the observation never exceeds the cap.
            if (_maximumCharacters > 0 && text.Length > _maximumCharacters)
            {
                // Example: with a cap of 3, "abcd" is set back to "abc"; the nested change is
                // skipped, Text is re-read, and "abc" is reported once.
                _clamping = true;
                try { Text = MobileTextFieldView.TruncateAtBoundary(text, _maximumCharacters); }
                finally { _clamping = false; }
                text = Text ?? "";
            }
            UpdateCancelVisibility();
            // Runs after any truncation, so the limit reconciles against the final text.
            _fieldTextLimit?.ReconcileAfterEdit();
            if (TextObserved == null) return;
            TextObserved(new MobileTextFieldTextObservation(
                text,
                _applyingTaggedText ? _echoRevision : (long?)null));
        }

        private void UpdateCancelVisibility()
        {
            // Visible only when the clear button is enabled, the view is interactive, the field is
            // editable (a missing field counts as editable) and the text is non-empty.
            if (_cancel != null) _cancel.IsVisible = _hasClearButton && InteractionAllowed && _field?.IsReadOnly != true && (Text?.Length ?? 0) > 0;
        }
    }

    /// <summary>
    /// Toggle switch with a caption taken from the state text; it changes value only by keyboard,
    /// ToggleNative or a tagged value, and an empty caption collapses the caption row and centres
    /// the switch.
    /// </summary>
    public sealed class MobileToggleSwitchView : ToggleSwitch, IMobileControlAdapter
    {
        /// <summary>
        /// Holds Space or Enter while pressed, so each press toggles once.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<Key> _heldKeys = new System.Collections.Generic.HashSet<Key>();
        private bool _applyingTaggedChecked;
        private long _echoRevision;

        static MobileToggleSwitchView()
        {
            // A null default for the On and Off content means this subclass shows no on or off
            // content unless it is set.
            OffContentProperty.OverrideDefaultValue(typeof(MobileToggleSwitchView), null);
            OnContentProperty.OverrideDefaultValue(typeof(MobileToggleSwitchView), null);
        }

        /// <summary>
        /// Reports the new value and, only during ApplyTaggedChecked, its revision; a null
        /// IsChecked is reported as false.
        /// </summary>
        public event Action<bool, long?> CheckedObserved;

        public Guid ControlId { get; }

        public Guid LayoutId { get; }

        public MobileInputSourceKind Source => MobileInputSourceKind.ToggleSwitch;

        Control IMobileControlAdapter.View => this;

        public bool InteractionAllowed => IsEnabled && IsVisible;

        public MobileToggleSwitchView(MobileControlViewBinding binding)
        {
            ArgumentNullException.ThrowIfNull(binding);
            ControlId = binding.ControlId;
            LayoutId = binding.LayoutId;
            // Focusable so that Space and Enter reach OnKeyDown.
            Focusable = true;
            Content = binding.State.Text;
            // Set before the handler is attached, so the initial value is not observed.
            IsChecked = binding.State.Checked;
            PropertyChanged += (_, change) =>
            {
                if (change.Property == ToggleButton.IsCheckedProperty) HandleCheckedChanged();
            };
            ((IMobileControlAdapter)this).ApplyState(binding.State);
        }

        protected override Type StyleKeyOverride => typeof(ToggleSwitch);

        private Avalonia.Controls.Control _switchRow;
        /// <summary>
        /// The row margin as the template defines it, used as the captioned layout.
        /// </summary>
        private Avalonia.Thickness _captionedSwitchRowMargin;
        private bool _switchRowMarginCaptured;
        private Avalonia.Controls.Control _templateRoot;
        private Avalonia.Controls.Presenters.ContentPresenter _captionPresenter;

        protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            // The knobs ignore hit testing, and with the empty pointer overrides below the pointer
            // cannot drag the switch.
            if (e.NameScope.Find("PART_MovingKnobs") is Avalonia.Controls.Control knobs) knobs.IsHitTestVisible = false;

            _captionPresenter = e.NameScope.Find("PART_ContentPresenter")
                as Avalonia.Controls.Presenters.ContentPresenter;
            // the switch surface row: SwitchAreaGrid's parent grid, or the background border itself.
            _switchRow = (e.NameScope.Find("SwitchAreaGrid") as Avalonia.Controls.Control)?.Parent
                as Avalonia.Controls.Grid
                ?? e.NameScope.Find("SwitchBackgroundBorder") as Avalonia.Controls.Control;
            // The template's root: the control's first visual child.
            _templateRoot = Avalonia.VisualTree.VisualExtensions.GetVisualChildren(this)
                .OfType<Avalonia.Controls.Control>()
                .FirstOrDefault();
            // Captured once, so a later template application does not record an already-zeroed top
            // margin as the original.
            if (_switchRow != null && !_switchRowMarginCaptured)
            {
                // Capture the original margin once; later template applications keep it.
                _captionedSwitchRowMargin = _switchRow.Margin;
                _switchRowMarginCaptured = true;
            }
            UpdateCaptionLayout();
        }

        // An empty caption is no caption: the caption presenter hides and the switch row drops its top margin.
        private void UpdateCaptionLayout()
        {
            // Needs both parts; before the template is applied this does nothing.
            if (_captionPresenter == null || _switchRow == null) return;
            bool captioned = HasCaption;
            _captionPresenter.IsVisible = captioned;
            // Example: a captured margin of (4,8,4,2) becomes (4,0,4,2) without a caption.
            _switchRow.Margin = captioned
                ? _captionedSwitchRowMargin
                : new Avalonia.Thickness(
                    _captionedSwitchRowMargin.Left, 0, _captionedSwitchRowMargin.Right, _captionedSwitchRowMargin.Bottom);
            InvalidateMeasure();
        }

        /// <summary>
        /// Only a non-empty string counts as a caption; null or non-string content does not.
        /// </summary>
        private bool HasCaption => Content is string s && s.Length > 0;

        protected override Avalonia.Size ArrangeOverride(Avalonia.Size finalSize)
        {
            // Example: a final height of 60 with a root wanting 30 puts the root at y 15; a root
            // taller than the space is clamped to y 0.
            if (!HasCaption && _templateRoot is Avalonia.Controls.Control root)
            {
                // Without a caption the switch is centred vertically.
                root.Arrange(new Avalonia.Rect(
                    0, System.Math.Max(0, (finalSize.Height - root.DesiredSize.Height) / 2),
                    finalSize.Width, root.DesiredSize.Height));
                return finalSize;
            }
            return base.ArrangeOverride(finalSize);
        }

        void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
        {
            // The caption is replaced before UpdateCaptionLayout, so the layout follows the new
            // text.
            Content = state.Text;
            IsEnabled = state.Enabled;
            IsVisible = state.Visible;
            MobileLabelView.ApplyAccessibility(this, state);
            UpdateCaptionLayout();
            // Only a state with a CheckedRevision changes IsChecked; an untagged state keeps the
            // user's value.
            if (state.CheckedRevision is { } tagged) ApplyTaggedChecked(state.Checked, tagged);
        }

        /// <summary>
        /// The text scale token is ignored for this switch.
        /// </summary>
        void IMobileControlAdapter.ApplyTypography(string textScaleToken)
        {
        }

        public void ApplyTaggedChecked(bool isChecked, long revision)
        {
            _applyingTaggedChecked = true;
            _echoRevision = revision;
            try { IsChecked = isChecked; }
            finally { _applyingTaggedChecked = false; }
        }

        public void ToggleNative()
        {
            // Does nothing while disabled; a null IsChecked counts as false, so the switch turns
            // on. The change is reported with no revision.
            if (IsEnabled) IsChecked = !(IsChecked ?? false);
        }

        private void HandleCheckedChanged()
        {
            CheckedObserved?.Invoke(IsChecked == true, _applyingTaggedChecked ? _echoRevision : (long?)null);
        }

        /// <summary>
        /// Not calling base keeps ToggleSwitch's own press, move, release and capture-loss handling
        /// from running, so the pointer cannot change IsChecked through these handlers.
        /// </summary>
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
        }

        protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key is Key.Space or Key.Enter)
            {
                // Toggle once per press; repeated key-downs while the key is held are ignored.
                e.Handled = true;
                // A disabled switch still handles the key but neither toggles nor records it as
                // held.
                if (IsEnabled && _heldKeys.Add(e.Key)) IsChecked = !(IsChecked ?? false);
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostFocus(FocusChangedEventArgs e)
        {
            // Key-up no longer reaches this switch once focus leaves.
            _heldKeys.Clear();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Space and Enter key-ups are consumed here to release the held key; any other key goes to
        /// the base.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key is Key.Space or Key.Enter) _heldKeys.Remove(e.Key);
            else base.OnKeyUp(e);
        }
    }
}
