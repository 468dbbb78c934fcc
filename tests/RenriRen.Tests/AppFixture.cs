using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Host;
using RenriRen.Server;
using RenriRen.Shared;
using Syncfusion.Maui.Calendar;

// MAUI keeps the app and the device services in statics: one app at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenriRen.Tests;

/// <summary>The school's server, in process on 127.0.0.1 and a free port, over this folder's school.json.</summary>
public static class TestServer
{
    /// <summary>Starts a fresh server (optionally over a changed copy of the data) and points the app at it.</summary>
    public static async Task<WebApplication> StartAsync(Action<JsonObject> change = null)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "TestData", "school.json");
        if (change != null)
        {
            var data = JsonNode.Parse(File.ReadAllText(path))!.AsObject();
            change(data);
            path = Path.Combine(Directory.CreateTempSubdirectory("renriren-data").FullName, "school.json");
            File.WriteAllText(path, data.ToJsonString());
        }
        var server = SchoolServer.Create(path, "--urls", "http://127.0.0.1:0");
        await server.StartAsync();
        var address = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        Constants.BaseUrl = address.TrimEnd('/') + "/";
        return server;
    }
}

/// <summary>
/// The phone: the device services are installed once for the test process; each start runs the app's
/// real MauiProgram, and the screen is driven as a user drives the host.
/// </summary>
public sealed class Phone
{
    private static readonly object Gate = new();
    private static bool installed;

    public HostApp App { get; private init; }
    public Screen Screen { get; private init; }

    /// <summary>Starts the app; without keepSession the data a former start saved is gone (a new install).</summary>
    public static Phone Start(bool keepSession = false)
    {
        lock (Gate)
        {
            if (!installed)
            {
                DeviceServices.Install(Directory.CreateTempSubdirectory("renriren-tests").FullName);
                Screen.Out = TextWriter.Null;
                installed = true;
            }
        }
        if (!keepSession)
        {
            SQLite.SQLiteAsyncConnection.ResetPool();
            File.Delete(Constants.DatabasePath);
        }
        // A new start is a new process on the phone: no popup of the former app is left on the screen.
        UiLoop.Main.Invoke(() => { while (Mopups.Services.MopupService.Instance.PopAsync().Result) { } });
        var app = HostApp.Start(() => MauiProgram.CreateMauiApp(PlatformServices.Add));
        var phone = new Phone { App = app, Screen = new Screen(app) };
        phone.Show();
        return phone;
    }

    public Page Page => App.CurrentPage;

    public string Show() => Screen.Show();

    /// <summary>Taps the first thing on the screen whose text holds <paramref name="text"/>.</summary>
    public string Tap(string text) => Screen.Command($"tap {Find(text)}");

    /// <summary>Types into the first field whose hint holds <paramref name="hint"/>.</summary>
    public string Type(string hint, string value) => Screen.Command($"type {Find(hint)} {value}");

    /// <summary>Taps the thing <paramref name="after"/> places below the first one holding <paramref name="text"/>
    /// (a list row's own tap is the line after the row).</summary>
    public string TapAfter(string text, int after) => Screen.Command($"tap {Find(text) + after}");

    /// <summary>Taps the first thing on the screen whose binding context matches <paramref name="match"/>.</summary>
    public string TapWhere(Func<object, bool> match)
    {
        Show();
        var item = Screen.Items.First(i => i.Tap != null && i.Element?.BindingContext is { } c && match(c));
        return Screen.Command($"tap {item.Number}");
    }

    /// <summary>The popup on top, or null.</summary>
    public static Mopups.Pages.PopupPage TopPopup() => Mopups.Services.MopupService.Instance.PopupStack.LastOrDefault();

    /// <summary>Taps the day cell of <paramref name="date"/> in the open date picker (the month's own, not a neighbour's).</summary>
    public string TapDay(DateTime date) => TapWhere(c => c is CalendarCellDetails { IsTrailingOrLeadingDate: false } d && d.Date == date);

    /// <summary>The days the open date picker marks (their cell is drawn in a circle).</summary>
    public List<DateTime> MarkedDays()
    {
        Show();
        var calendar = CommunityToolkit.Maui.Views.Popup.CurrentPopups.Last().GetVisualTreeDescendants().OfType<SfCalendar>().Single();
        return ((Grid)calendar.Content).Children.OfType<Border>().Select(b => ((CalendarCellDetails)b.BindingContext).Date).Order().ToList();
    }

    private int Find(string text)
    {
        Show();
        var number = Screen.Number(text);
        Assert.True(number > 0, $"nothing with \"{text}\" on the screen:\n{Show()}");
        return number;
    }

    /// <summary>Asserts that each of <paramref name="texts"/> is on <paramref name="screen"/>, in this order.</summary>
    public static void AssertInOrder(string screen, params string[] texts)
    {
        var at = texts.Select(t => screen.IndexOf(t, StringComparison.Ordinal)).ToArray();
        Assert.True(at.All(i => i >= 0) && at.SequenceEqual(at.Order()), $"not in the order {string.Join(", ", texts)}:\n{screen}");
    }

    /// <summary>Logs in from the login page; the dashboard's alerts are answered.</summary>
    public string LogIn(string userName, string password)
    {
        Type("UserName", userName);
        Type("Password", password);
        return Tap("LogIn");
    }
}
