using RDC.Maui.Common;
using RenriRen.Shared;

namespace RenriRen;

public static class MauiProgram
{
    /// <summary>
    /// Builds the app: the shared libraries and registrations, then what the platform hands in
    /// (its IAppHandler and device services).
    /// </summary>
    public static MauiApp CreateMauiApp(Action<IServiceCollection> addPlatformServices = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
            .SharedProgramBuilder();

        addPlatformServices?.Invoke(builder.Services);

        var app = builder.Build();
        ServiceHelper.Initialize(app.Services);
        return app;
    }
}
