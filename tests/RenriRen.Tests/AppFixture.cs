using RenriRen.Host;

namespace RenriRen.Tests;

/// <summary>
/// The phone's services, installed once for the test process (MAUI keeps them in statics), with a
/// fresh data folder; each test starts the app through its real MauiProgram.
/// </summary>
public static class TestApp
{
    private static readonly object Gate = new();
    private static bool installed;

    public static HostApp Start(string dataDir = null)
    {
        lock (Gate)
        {
            if (!installed)
            {
                DeviceServices.Install(dataDir ?? Directory.CreateTempSubdirectory("renriren-tests").FullName);
                installed = true;
            }
        }
        var app = HostApp.Start(() => MauiProgram.CreateMauiApp(PlatformServices.Add));
        UiLoop.Main.WaitIdle();
        return app;
    }
}
