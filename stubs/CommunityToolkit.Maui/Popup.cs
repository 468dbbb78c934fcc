// Stand-in for the CommunityToolkit.Maui package (not served here): only the members this app calls.
namespace CommunityToolkit.Maui.Views;

/// <summary>
/// A popup shown over a page. While shown it is in <see cref="CurrentPopups"/> (last = top), so a host
/// can render its Content and close it: Close(value) hands value to the caller of ShowPopupAsync,
/// Close(null) is a dismissal (allowed by tapping outside when CanBeDismissedByTappingOutsideOfPopup).
/// </summary>
public class Popup : ContentView
{
    static readonly List<Popup> shown = new();

    /// <summary>The popups now shown, oldest first; the last one is on top.</summary>
    public static IReadOnlyList<Popup> CurrentPopups => shown;

    /// <summary>Raised after a popup is shown.</summary>
    public static event EventHandler<Popup> Shown;

    /// <summary>Raised after a popup is closed.</summary>
    public static event EventHandler<Popup> Closed;

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup));

    public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
        BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

    TaskCompletionSource<object> result;

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public bool CanBeDismissedByTappingOutsideOfPopup
    {
        get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
        set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
    }

    /// <summary>Closes the popup; the caller of ShowPopupAsync receives <paramref name="result"/>.</summary>
    public void Close(object result = null)
    {
        var pending = this.result;
        if (pending is null)
        {
            return;
        }

        this.result = null;
        lock (shown)
        {
            shown.Remove(this);
        }
        Parent = null;
        Closed?.Invoke(null, this);
        pending.TrySetResult(result);
    }

    internal Task<object> Open(Page page)
    {
        if (result is not null)
        {
            return result.Task;
        }

        result = new TaskCompletionSource<object>();
        var task = result.Task;
        // Shown over the page: resources and the binding context come from it.
        Parent = page;
        lock (shown)
        {
            shown.Add(this);
        }
        Shown?.Invoke(null, this);
        return task;
    }
}

public static class PopupExtensions
{
    /// <summary>Shows the popup over the page; completes with the value passed to Close, or null on dismissal.</summary>
    public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.Open(page);
}
