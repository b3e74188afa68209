using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Threading;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Keeps a text box within a character limit. An edit that would pass the limit keeps the text
/// around the edit and shortens only what the edit inserted, at a whole-character boundary.
/// </summary>
public sealed class MobileTextLimit(TextBox box)
{
    private int _limit;

    public string Coerce(string? value, int limit)
    {
        _limit = limit;
        var text = value ?? "";
        if (limit <= 0 || text.Length <= limit) return text;
        var current = box.Text ?? "";
        if (current.Length > limit) return MobileTextFieldView.TruncateAtBoundary(text, limit);
        // The edit replaced current[prefix..^suffix] with text[prefix..^suffix].
        var prefix = 0;
        while (prefix < current.Length && prefix < text.Length && current[prefix] == text[prefix]) prefix++;
        var suffix = 0;
        while (suffix < current.Length - prefix && suffix < text.Length - prefix
               && current[^(suffix + 1)] == text[^(suffix + 1)]) suffix++;
        var inserted = text[prefix..^suffix];
        var room = limit - (prefix + suffix);
        var kept = room <= 0 ? "" : MobileTextFieldView.TruncateAtBoundary(inserted, room);
        Dispatcher.UIThread.Post(() => ShowHeldText(prefix + kept.Length));
        return text[..prefix] + kept + text[^suffix..];
    }

    // Typed or pasted input reaches the box's presenter before the coercion: once the input is
    // handled, a presenter that shows other text than the box holds shows the box's text, with the
    // caret after what was kept. Text the app set reaches the presenter coerced, and is left alone.
    private void ShowHeldText(int caret)
    {
        if (box.GetTemplateChildren().OfType<TextPresenter>().FirstOrDefault() is not { } presenter || presenter.Text == box.Text) return;
        presenter.SetCurrentValue(TextPresenter.TextProperty, box.Text);
        presenter.MoveCaretToTextPosition(caret);
        box.CaretIndex = caret;
    }

    /// <summary>Shortens text that reached the box past the coercion (an edit the box applied itself).</summary>
    public void ReconcileAfterEdit()
    {
        if (_limit > 0 && box.Text is { } text && text.Length > _limit)
            box.Text = MobileTextFieldView.TruncateAtBoundary(text, _limit);
    }
}

/// <summary>The editor configuration a text field asks the platform for when it takes focus.</summary>
public sealed record MobileTextInputConfiguration(int KeyboardType, int ReturnKey, bool Password, int MaximumCharactersAllowed);
