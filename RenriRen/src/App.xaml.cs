using CommunityToolkit.Maui.Core.Platform;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Extensions;
using System.Diagnostics;
using RenriRen.Shared.Styles;
using Syncfusion.Licensing;
using RenriRen.Shared;
using RenriRen.Shared.Infrastructure.Interfaces;
using RDC.Maui.Common;
using Microsoft.Maui.Devices;

namespace RenriRen
{
    public partial class App : Application {

        IAppHandler AppHandler { get; set; }

        /// <summary>
        /// Receives its handler and start screen from the caller, so both must be registered before
        /// the app is built.
        /// </summary>
        public App(IAppHandler appHandler, LoadingView loadingView)
        {
            InitializeComponent();

            // Registered before any Syncfusion control is created, since the loading view may
            // already use them.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            AppHandler = appHandler;
           
            // Fixed to light until shared code calls SetThemeFunc; the device setting is ignored.
            Current.UserAppTheme = AppTheme.Light;
            MainPage = loadingView;

            MauiExceptions.UnhandledException += MauiExceptions_UnhandledException;
            // Both sources share one handler, which casts ExceptionObject to Exception and shows an
            // alert on the current page.
            AppDomain.CurrentDomain.UnhandledException += MauiExceptions_UnhandledException;



            AppShared.AppName = "pelsaNia";
            // Any value other than BaseTheme or DarkTheme leaves the resources unchanged.
            AppShared.SetThemeFunc = themes => 
            {
                if (themes == Themes.BaseTheme) 
                {
                    SetBaseTheme();
                }

                if (themes == Themes.DarkTheme) 
                {
                    SetDarkTheme();
                }

                return Task.CompletedTask;
            };

            AppShared.TrackException = ex => {

                return Task.CompletedTask;
            };

            AppShared.LoadingPageRunning = false;

            AppShared.RestartApp = () => 
            { 
                // On Android it starts the launcher activity by package name; on other platforms
                // it starts the app's own program again.
                var processInfo = new ProcessStartInfo
                {
                    FileName = DeviceInfo.Platform == DevicePlatform.Android ? "am" : Environment.ProcessPath,
                    Arguments = DeviceInfo.Platform == DevicePlatform.Android ? "start -n com.pellavan.pelsania" : string.Empty,
                    RedirectStandardInput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                Process.Start(processInfo);

                // The exit is queued to the main thread after the new process starts, so the
                // delegate returns true before the app ends.
                Microsoft.Maui.Controls.Device.InvokeOnMainThreadAsync(() =>
                {
                    Environment.Exit(0);
                });

                return true;
            };
        }

        protected override async void OnStart()
        {
            // The loading screen does its work once it is the root of the navigation, where it is
            // told that it was navigated to.
            await ServiceHelper.GetService<INavigationService>().InitializeAsync();
        }

        private void MauiExceptions_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = (Exception)e.ExceptionObject;

            string value = ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;


            Microsoft.Maui.Controls.Device.InvokeOnMainThreadAsync(() => Current.MainPage.DisplayAlert("Error", value, "OK"));
        }

        private void SetDarkTheme()
        {
            ICollection<ResourceDictionary> mergedDictionaries = Current.Resources.MergedDictionaries;

            // Cleared first so the styles of only one theme stay merged.
            mergedDictionaries.Clear();

            mergedDictionaries.Add(new Resources.Styles.DarkTheme());

        }
        private void SetBaseTheme()
        {
            ICollection<ResourceDictionary> mergedDictionaries = Current.Resources.MergedDictionaries;

            mergedDictionaries.Clear();
 
            mergedDictionaries.Add(new Resources.Styles.BaseTheme());
        }
    }
}
