// Stand-in for the phone (the device), part of the test host: the services that only a platform has,
// handed to the app when it is built, as a platform's start-up would.
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Services;

namespace RenriRen.Host;

public static class PlatformServices
{
    public static void Add(IServiceCollection services)
    {
        services.AddSingleton<RenriRen.IAppHandler, HostAppHandler>();
        services.AddSingleton<ILocale, HostLocale>();
        services.AddSingleton<INotificationServices, HostNotificationServices>();
        services.AddSingleton<IImageService, HostImageService>();
    }

    /// <summary>The platform's hooks into the app (App takes one; it asks nothing of it yet).</summary>
    sealed class HostAppHandler : RenriRen.IAppHandler { }

    /// <summary>The device's culture is the process's.</summary>
    sealed class HostLocale : ILocale
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
        }
    }

    /// <summary>The push token: one per installation, made at first use and kept in the preferences.</summary>
    sealed class HostNotificationServices : INotificationServices
    {
        public Task<string> GetToken()
        {
            var token = Preferences.Get("pushToken", null);
            if (token == null)
                Preferences.Set("pushToken", token = Guid.NewGuid().ToString("N"));
            return Task.FromResult(token);
        }
    }

    /// <summary>The camera: the device's media picker, which here asks for a file path.</summary>
    sealed class HostImageService : IImageService
    {
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => MediaPicker.Default.CapturePhotoAsync(options);
    }
}
