// Stand-in for the phone (the device), part of the test host: starts the app against a server and reads commands.
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Host;

var server = "http://127.0.0.1:5080/";
var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenriRenHost");
for (var i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--server") server = args[++i];
    else if (args[i] == "--data") data = args[++i];
}
if (!server.EndsWith('/')) server += "/";

DeviceServices.Install(data);
RenriRen.Shared.Constants.BaseUrl = server;

// ADAPTER HOOK: once the popup and toast stand-ins exist, wire them here, e.g.
//   Screen.PopupSources.Add(new(() => MopupService.Instance.PopupStack, p => MopupService.Instance.RemovePageAsync((PopupPage)p)));
//   CommunityToolkit.Maui.Alerts.Toast.Shown += Screen.Toast;

var app = HostApp.Start(() => RenriRen.MauiProgram.CreateMauiApp(services => services.AddSingleton<RenriRen.IAppHandler, HostAppHandler>()));
new Screen(app).Run(Console.In);
return 0;

/// <summary>The platform's hooks into the app (App takes one; it asks nothing of it yet).</summary>
sealed class HostAppHandler : RenriRen.IAppHandler { }
