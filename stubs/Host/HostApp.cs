// Stand-in for the phone (the device), part of the test host: starts the app, makes its window, gives shown pages handlers.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace RenriRen.Host;

/// <summary>The running app as the device sees it: its MauiApp, Application and one Window.</summary>
public sealed class HostApp
{
    public MauiApp MauiApp { get; private init; }
    public Application Application { get; private init; }
    public Window Window { get; private init; }
    public IMauiContext Context { get; private init; }

    /// <summary>Runs <paramref name="create"/> on the UI loop, then creates the app's window (DeviceServices.Install first).</summary>
    public static HostApp Start(Func<MauiApp> create) => UiLoop.Main.Invoke(() =>
    {
        Dialogs.Clear();
        var mauiApp = create();
        var application = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        var context = new MauiContext(mauiApp.Services);
        var window = (Window)((IApplication)application).CreateWindow(new ActivationState(context));
        var host = new HostApp { MauiApp = mauiApp, Application = application, Window = window, Context = context };
        window.Handler = new PlainHandler(context);
        window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) host.AttachShown(); };
        window.ModalPushed += (_, _) => host.AttachShown();
        window.ModalPopped += (_, _) => host.AttachShown();
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        host.AttachShown();
        return host;
    });

    /// <summary>
    /// Points the window's alert manager at the screen. MAUI (re)subscribes it with a do-nothing subscription
    /// whenever the window's page gets a handler, so this runs after each handler the host hands out.
    /// </summary>
    void SubscribeAlerts()
    {
        var manager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(Window)!;
        var field = manager.GetType().GetField("_subscription", BindingFlags.Instance | BindingFlags.NonPublic)!;
        if (field.GetValue(manager) is not Dialogs.AlertSubscription)
            field.SetValue(manager, DispatchProxy.Create(field.FieldType, typeof(Dialogs.AlertSubscription)));
    }

    /// <summary>The page on top: the top modal page, else the window's page.</summary>
    public Page RootPage => Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page;

    /// <summary>The page the user sees: inside a Shell its CurrentPage, inside a NavigationPage the top of its stack.</summary>
    public Page CurrentPage => Innermost(RootPage);

    public static Page Innermost(Page page) => Next(page) is { } p && p != page ? Innermost(p) : page;

    /// <summary>Gives a handler to every page now on screen that has none, and watches their navigation.</summary>
    public void AttachShown()
    {
        foreach (var root in Window.Navigation.ModalStack.Prepend(Window.Page))
            for (var p = root; p != null; p = Next(p) is var n && n != p ? n : null)
                Attach(p);
        SubscribeAlerts();
    }

    /// <summary>The page shown inside a page that holds pages. A shell's page is made when first shown, as the platform does.</summary>
    static Page Next(Page p) => p switch
    {
        Shell s => s.CurrentPage ?? (s.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent(),
        NavigationPage n => n.CurrentPage,
        FlyoutPage f => f.Detail,
        TabbedPage t => t.CurrentPage,
        _ => null,
    };

    void Attach(Page page)
    {
        if (page == null || page.Handler != null) return;
        page.Handler = new PlainHandler(Context);
        switch (page)
        {
            case Shell s: s.Navigated += (_, _) => AttachShown(); break;
            case NavigationPage n: n.Pushed += (_, _) => AttachShown(); n.Popped += (_, _) => AttachShown(); n.PoppedToRoot += (_, _) => AttachShown(); break;
            case TabbedPage t: t.CurrentPageChanged += (_, _) => AttachShown(); break;
        }
    }
}

/// <summary>
/// The plainest handler: no platform view, only a MauiContext. It finishes stack navigation requests at once,
/// as a platform does once it has shown the new page.
/// </summary>
public sealed class PlainHandler(IMauiContext context) : IViewHandler
{
    public IElement VirtualView { get; private set; }
    IView IViewHandler.VirtualView => VirtualView as IView;
    public IMauiContext MauiContext { get; private set; } = context;
    public object PlatformView => null;
    public object ContainerView => null;
    public bool HasContainer { get; set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }

    public void Invoke(string command, object args)
    {
        if (command == nameof(IStackNavigation.RequestNavigation) && VirtualView is IStackNavigation stack && args is NavigationRequest request)
            UiLoop.Main.Post(() => stack.NavigationFinished(request.NavigationStack));
    }
}
