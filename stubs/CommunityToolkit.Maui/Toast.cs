// Stand-in for the CommunityToolkit.Maui package (not served here): only the members this app calls.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

/// <summary>A short message; showing it raises <see cref="Shown"/> with the text, so a host can print it.</summary>
public class Toast : IToast
{
    /// <summary>Raised with the message of each toast that is shown.</summary>
    public static event Action<string> Shown;

    string message;

    public static IToast Make(string message, ToastDuration duration, double textSize) =>
        new Toast { message = message };

    public Task Show(CancellationToken token = default)
    {
        token.ThrowIfCancellationRequested();
        Shown?.Invoke(message);
        return Task.CompletedTask;
    }
}
