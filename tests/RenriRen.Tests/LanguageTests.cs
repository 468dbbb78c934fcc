/*
 * Seeds Greek and English texts, switches the language from the menu, and checks three things: the
 * app's restart hook runs once, the choice is stored on the server's user, and a phone restarted
 * with its session shows the English texts.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Server;
using RenriRen.Shared;

namespace RenriRen.Tests;

public class LanguageTests
{
    [Fact]
    public async Task J16_ChosenLanguageIsSavedOnTheServerAndTheRestartedAppShowsItsTexts()
    {
        await using var server = await TestServer.StartAsync(data => data["texts"] = new JsonObject
        {
            ["el"] = new JsonObject { ["Language"] = "Γλώσσα", ["LogOut"] = "Αποσύνδεση" },
            ["en"] = new JsonObject { ["Language"] = "Language", ["LogOut"] = "Log out" },
        });
        var phone = Phone.Start();
        phone.LogIn("100110001", "Teacher#1");
        // The app's restart (am start, then exit) would end the test process: the shared code's hook is watched instead.
        var restarts = 0;
        // The hook counts each call and returns true, so the language change proceeds.
        AppShared.RestartApp = () => { restarts++; return true; };

        Assert.Contains("Αποσύνδεση", phone.Tap("OnBurgerClicked"));
        phone.Tap("Γλώσσα");
        phone.Tap("English");

        Assert.Equal(1, restarts);
        Assert.Equal("en", server.Services.GetRequiredService<School>().Users.Single(u => u.UserName == "100110001").Language);
        // keepSession reuses the login, so the restarted app opens directly in the new language.
        phone = Phone.Start(keepSession: true);
        var menu = phone.Tap("OnBurgerClicked");
        Assert.Contains("Log out", menu);
        Assert.DoesNotContain("Αποσύνδεση", menu);
        phone.Tap("OnCloseTapped");
    }
}
