// Stand-in for the phone (the device), part of the test host: the alerts, action sheets and prompts on the screen.
using System.Reflection;
using Microsoft.Maui.Controls.Internals;

namespace RenriRen.Host;

/// <summary>One alert, action sheet or prompt waiting for an answer.</summary>
public sealed class Dialog
{
    internal Action<string> complete; // the pressed button's text, or null for cancel

    public string Title { get; init; }
    public string Message { get; init; }
    /// <summary>The buttons in the order shown, numbered from 1 on the screen.</summary>
    public IReadOnlyList<string> Buttons { get; init; }
    public string CancelButton { get; init; }
    /// <summary>A prompt has one text field; its value is <see cref="Input"/>.</summary>
    public bool HasInput { get; init; }
    public string Placeholder { get; init; }
    public string Input { get; set; }

    /// <summary>Presses a button by its text (null = cancel, as back does).</summary>
    public void Answer(string button)
    {
        Dialogs.Remove(this);
        complete(button);
    }

    public void Cancel() => Answer(null);
}

/// <summary>The dialogs shown on the screen, newest last.</summary>
public static class Dialogs
{
    static readonly List<Dialog> pending = new();

    public static IReadOnlyList<Dialog> Pending { get { lock (pending) return pending.ToList(); } }
    public static Dialog Top { get { lock (pending) return pending.LastOrDefault(); } }
    /// <summary>Raised (on the caller's thread) when a dialog is shown.</summary>
    public static event Action<Dialog> Shown;

    internal static void Remove(Dialog d) { lock (pending) pending.Remove(d); }

    /// <summary>Forgets every dialog (a new app start: the old window's dialogs are gone with it).</summary>
    public static void Clear() { lock (pending) pending.Clear(); }

    static void Show(Dialog d)
    {
        lock (pending) pending.Add(d);
        Shown?.Invoke(d);
    }

    public static void Alert(AlertArguments a) => Show(new Dialog
    {
        Title = a.Title, Message = a.Message, CancelButton = a.Cancel,
        Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
        complete = b => a.SetResult(b != null && b == a.Accept),
    });

    public static void ActionSheet(ActionSheetArguments a) => Show(new Dialog
    {
        Title = a.Title, CancelButton = a.Cancel,
        Buttons = new[] { a.Destruction }.Concat(a.Buttons ?? []).Append(a.Cancel).Where(b => b != null).ToList(),
        complete = b => a.SetResult(b ?? a.Cancel),
    });

    public static void Prompt(PromptArguments a)
    {
        Dialog d = null;
        d = new Dialog
        {
            Title = a.Title, Message = a.Message, CancelButton = a.Cancel, HasInput = true,
            Placeholder = a.Placeholder, Input = a.InitialValue,
            Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
            complete = b => a.SetResult(b != null && b == a.Accept ? d.Input : null),
        };
        Show(d);
    }

    /// <summary>A picker's list of choices: the index of the one pressed is handed on; cancel changes nothing.</summary>
    public static void Choose(string title, IReadOnlyList<string> choices, Action<int> chosen) => Show(new Dialog
    {
        Title = title, Buttons = choices,
        complete = b => { if (b != null) chosen(choices.ToList().IndexOf(b)); },
    });

    /// <summary>A prompt of the host's own (e.g. the photo picker): the text typed, or null when cancelled.</summary>
    public static Task<string> Prompt(string title, string message, string accept, string cancel, string placeholder)
    {
        var args = new PromptArguments(title, message, accept, cancel, placeholder, -1, Microsoft.Maui.Keyboard.Default, "");
        UiLoop.Main.Post(() => Prompt(args));
        return args.Result.Task;
    }

    /// <summary>Window.AlertManager's subscription, proxied because MAUI keeps its interface internal.</summary>
    public class AlertSubscription : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (method.Name)
            {
                case "OnAlertRequested": Alert((AlertArguments)args[1]); break;
                case "OnActionSheetRequested": ActionSheet((ActionSheetArguments)args[1]); break;
                case "OnPromptRequested": Prompt((PromptArguments)args[1]); break;
            }
            return null;
        }
    }
}
