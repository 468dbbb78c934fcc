namespace RenriRen.Extensions;

/// <summary>
/// One event for the exceptions nothing caught: those of the app domain and the unobserved ones of
/// tasks.
/// </summary>
public static class MauiExceptions
{
    public static event UnhandledExceptionEventHandler UnhandledException;

    static MauiExceptions()
    {
        AppDomain.CurrentDomain.UnhandledException += (sender, args) => UnhandledException?.Invoke(sender, args);
        TaskScheduler.UnobservedTaskException += (sender, args) =>
        {
            UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, false));
            args.SetObserved();
        };
    }
}
