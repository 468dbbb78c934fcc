// Stand-in for the phone (the device), part of the test host: starts the app against a server and reads commands.
using RenriRen.Host;

var server = "http://127.0.0.1:5080/";
var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenriRenHost");
for (var i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--server") server = args[++i];
    else if (args[i] == "--data") data = args[++i];
}
if (!server.EndsWith('/')) server += "/";
// The app runs in a process of its own, which the host starts again when the app asks Android to (am start).
if (!ActivityManager.IsApp) return ActivityManager.Run(args, data);

DeviceServices.Install(data);
RenriRen.Shared.Constants.BaseUrl = server;

var app = HostApp.Start(() => RenriRen.MauiProgram.CreateMauiApp(PlatformServices.Add));
var screen = new Screen(app);
// The first screen as it is at once (the splash), before the app's start-up work has finished.
Screen.Print(UiLoop.Main.Invoke(screen.Render));
screen.Run(new ActivityManager.LineReader(Console.OpenStandardInput()));
return 0;
