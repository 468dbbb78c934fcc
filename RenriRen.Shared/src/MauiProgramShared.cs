/*
 * Registers the UI libraries the app uses, Mopups' shared popup navigation, and the app's own
 * services through convention-based registration helpers, then binds object mappings. Returns the
 * same builder so it can be chained after UseMauiApp.
 */
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Hosting;
using Mopups.Services;
using RenriRen.Shared;
using RenriRen.Shared.Infrastructure.BootStrap;
using RenriRen.Shared.Mappers;
using RDC.Maui.Common;
using RDC.Maui.Common.BootStrap;
using SimpleToolkit.Core;
using SimpleToolkit.SimpleShell;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Area.Authentication.View;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Syncfusion.Maui.Core.Hosting;

namespace RenriRen.Shared;

public static class MauiProgramShared
{
    public static MauiAppBuilder SharedProgramBuilder(this MauiAppBuilder builder)
    {
        builder.UseMauiCommunityToolkit()
            .UseSimpleToolkit()
            .ConfigureSyncfusionCore()
            .UseSimpleShell(true) 
            .ConfigureMopups()
            .UseSkiaSharp()
            .ConfigureEssentials(essentials =>
            {
                essentials.UseVersionTracking();
            });

        // Registers the existing MopupService.Instance, so an injected IPopupNavigation is that
        // same object.
        builder.Services.AddSingleton<Mopups.Interfaces.IPopupNavigation>(MopupService.Instance);

        builder.AddSingletonAsSelf();
        builder.AddSingletonAsImplementedInterfaces();
        builder.AddTransientAsSelf();

        MapperBinds.Bind();
        return builder;
    }
}
