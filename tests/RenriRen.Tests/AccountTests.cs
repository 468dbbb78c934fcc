/*
 * Covers the account paths: the start page with and without a saved session, logging in,
 * registering with an activation code, forced and voluntary password changes, logging out, expiry
 * of refresh and access tokens, the tabs each role sees, and server or connection errors shown as
 * dialogs. Each test starts an in-process TestServer and drives the app through Phone much as a
 * user would. Dialogs are read and dismissed through Dialogs.Top. The token test reaches into the
 * app's service container to call the API client directly.
 */
using AbpFramework.Interfaces;
using RenriRen.Host;
using RenriRen.Shared;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Area.Dashboard.View;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Services;
using Microsoft.Extensions.DependencyInjection;

namespace RenriRen.Tests;

public class AccountTests
{
    const string Teacher = "100110001", Student = "100120001", Parent = "100130001";

    /// <summary>
    /// Lists the routes of the visible tabs of the shell's first item, in order. The cast requires
    /// the root page to be a Shell, so this only works once the user is signed in.
    /// </summary>
    static string[] Tabs(Phone phone) =>
        ((Shell)phone.App.RootPage).Items[0].Items.Where(t => t.IsVisible).Select(t => t.Route).ToArray();

    /// <summary>
    /// Checks that the top dialog's message holds the expected text, then dismisses it with its
    /// cancel button so the next step sees the page beneath. With no dialog open, the Contains
    /// check fails on the text "(no dialog)" before the null dialog is touched.
    /// </summary>
    static void Answer(string expected)
    {
        Assert.Contains(expected, Dialogs.Top?.Message ?? "(no dialog)");
        Dialogs.Top.Answer(Dialogs.Top.CancelButton);
    }

    [Fact]
    public async Task J1_StartsOnLoginWithoutASessionAndOnTheDashboardWithASavedOne()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        Assert.IsType<LoginView>(phone.Page);

        phone.LogIn(Teacher, "Teacher#1");
        // keepSession keeps the local database, so the session saved by the login above lets the
        // app open straight on the dashboard.
        phone = Phone.Start(keepSession: true);

        Assert.IsType<AppShell>(phone.App.RootPage);
        Assert.IsType<DashboardView>(phone.Page);
    }

    [Fact]
    public async Task J2_LogInShowsTheServersMessageForAWrongPasswordAndOpensTheShellForAGoodOne()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        // The screen text marks a disabled button with "(off)"; with only the user name typed,
        // LogIn stays disabled.
        Assert.Contains("LogIn (off)", phone.Type("UserName", Teacher));

        phone.Type("Password", "Wrong#123");
        phone.Tap("LogIn");
        Answer("Invalid user name or password");
        Assert.IsType<LoginView>(phone.Page);

        phone.LogIn(Teacher, "Teacher#1");
        Assert.IsType<AppShell>(phone.App.RootPage);
    }

    [Fact]
    public async Task J3_RegistersWithTheActivationCodeThenLogsInWithTheNewPassword()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.Tap("Register");
        phone.Type("UserName", "100120005");
        phone.Type("ActivationCode", "1234");
        // "[ ]" is the unticked box as the screen shows it. With the wrong code 1234, NextStep
        // stays on RegisterView; only 4321 moves on to CreatePasswordView.
        phone.Tap("[ ]");
        phone.Tap("NextStep");
        Assert.IsType<RegisterView>(phone.Page);

        phone.Type("ActivationCode", "4321");
        phone.Tap("NextStep");
        Assert.IsType<CreatePasswordView>(phone.Page);
        phone.Type("Password", "Secret#5");
        phone.Type("ConfirmPassword", "Secret#5");
        phone.Tap("Create");
        Answer("YourPasswordHasChangedSuccessfully");

        phone.LogIn("100120005", "Secret#5");
        Assert.IsType<AppShell>(phone.App.RootPage);
    }

    [Fact]
    public async Task RegisterTurnsNextOnWhenTheActivationCodeIsTypedLast()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.Tap("Register");
        phone.Tap("[ ]");
        // The box is ticked first and the user name typed next, so it is the activation code,
        // typed last, that must turn NextStep on.
        Assert.Contains("NextStep (off)", phone.Type("UserName", "100120005"));
        Assert.DoesNotContain("NextStep (off)", phone.Type("ActivationCode", "4321"));
    }

    [Fact]
    public async Task J4_TheForcedResetAtFirstLoginSetsThePasswordToLogInWith()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        // This account's first login goes to ChangePasswordView instead of the shell, and the
        // password set there is the one the later login uses.
        phone.LogIn("100120004", "Reset#1");
        Assert.IsType<ChangePasswordView>(phone.Page);

        phone.Type("NewPassword", "Newpass#4");
        phone.Type("ConfirmPassword", "Newpass#4");
        phone.Tap("Save");
        Answer("YourPasswordHasChangedSuccessfully");

        phone.LogIn("100120004", "Newpass#4");
        Assert.IsType<AppShell>(phone.App.RootPage);
    }

    [Fact]
    public async Task J5_ChangesThePasswordFromTheMenuAndRefusesAWrongCurrentOne()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        // A forced reset earlier in the same run leaves the menu's page on the signed-in path.
        phone.LogIn("100120004", "Reset#1");
        phone.Type("NewPassword", "Fresh#22");
        phone.Type("ConfirmPassword", "Fresh#22");
        phone.Tap("Save");
        Answer("YourPasswordHasChangedSuccessfully");

        phone.LogIn(Teacher, "Teacher#1");
        phone.Tap("OnBurgerClicked");
        phone.Tap("ChangePassword");
        phone.Type("CurrentPassword", "Wrong#123");
        phone.Type("NewPassword", "Teacher#2");
        phone.Type("ConfirmPassword", "Teacher#2");
        phone.Tap("Save");
        // After the refusal the new and confirm fields keep their text, so only the current
        // password is retyped before saving again.
        Answer("Your current password is wrong");

        phone.Type("CurrentPassword", "Teacher#1");
        phone.Tap("Save");
        Answer("YourPasswordHasChangedSuccessfully");

        phone.Tap("OnBurgerClicked");
        phone.Tap("LogOut");
        // Only the new password is tried after logging out; success shows the change reached the
        // server.
        phone.LogIn(Teacher, "Teacher#2");
        Assert.IsType<AppShell>(phone.App.RootPage);
    }

    [Fact]
    public async Task J6_LogOutFromTheMenuEndsTheSavedSession()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Parent, "Parent#1");
        phone.Tap("OnBurgerClicked");
        phone.Tap("LogOut");
        Assert.IsType<LoginView>(phone.Page);

        // A restart that keeps local data still shows the login page, so logging out cleared the
        // saved session and not just the screen.
        phone = Phone.Start(keepSession: true);
        Assert.IsType<LoginView>(phone.Page);
    }

    [Fact]
    public async Task J6_AnExpiredRefreshTokenSignsOutToTheLoginPage()
    {
        await using var server = await TestServer.StartAsync(data =>
        {
            // Access tokens last 2 seconds and refresh tokens 4. The sleep of 4.5 seconds outlives
            // both, so the next call cannot refresh and the app must fall back to the login page.
            data["settings"]!["accessTokenSeconds"] = 2;
            data["settings"]!["refreshTokenSeconds"] = 4;
        });
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        Thread.Sleep(4500);

        phone.Tap("GradesViewClicked");

        Assert.IsType<LoginView>(phone.Page);

        // Logged in again, the tab where the session ended opens with its rows and the tab bar.
        phone.LogIn(Student, "Student#1");
        var screen = phone.Tap("GradesViewClicked");
        Assert.Contains("Νεοελληνική Γλώσσα | Διαγώνισμα | 16/20", screen);
        // NotificationViewClicked is a tab bar button, so finding it shows the tab bar came back
        // along with the grades rows.
        Assert.Contains("NotificationViewClicked", screen);
    }

    [Fact]
    public async Task J7_TheLoginAndRegisterLinksOpenTheirAddresses()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        // OpenedUrls is static for the whole test process, so it is cleared to hold only this
        // test's links. Register opens a page rather than an address, which is why four taps yield
        // three addresses.
        DeviceServices.OpenedUrls.Clear();
        phone.Tap("ForgotYourPassword");
        phone.Tap("TermsOfUse");
        phone.Tap("Register");
        phone.Tap("IAcceptThe");

        // Only the last path segment of each address is compared: the register page's "IAcceptThe"
        // link opens the same privacy address as TermsOfUse.
        Assert.Equal(new[] { "forgot-password", "privacy", "privacy" }, DeviceServices.OpenedUrls.Select(u => u.Split('/').Last()));
    }

    [Fact]
    public async Task J8_EachRoleSeesItsOwnTabs()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        Assert.Equal(new[] { "DashboardTabView", "DiaryTabView", "GradesView", "GroupsTabView", "NotificationTabView" }, Tabs(phone));

        foreach (var user in new[] { (Student, "Student#1"), (Parent, "Parent#1") })
        {
            phone = Phone.Start();
            phone.LogIn(user.Item1, user.Item2);
            Assert.Equal(new[] { "DashboardTabView", "DiaryParentAndStudentTabView", "GradesParentAndStudentTabView", "AbsencesTabView", "NotificationTabView" }, Tabs(phone));
            // The fourth button of the tab bar is shared: groups for a teacher, absences otherwise.
            phone.Tap("GroupsViewClicked");
            Assert.IsType<AbsencesView>(phone.Page);
        }
    }

    [Fact]
    public async Task AnUnknownOrInactiveSchoolIsNamedAndAFailedConnectionSaysWhatFailed()
    {
        // The inner block disposes the server before the last start, so the configuration call
        // made at that start meets a closed port.
        await using (var server = await TestServer.StartAsync())
        {
            var phone = Phone.Start();
            phone.LogIn("999910001", "Teacher#1");
            // The message names 9999, the first four digits of the user name typed.
            Answer("ThereIsNoTenantDefinedWithName9999");
            phone.LogIn("200210001", "Teacher#1");
            Answer("TenantIsNotActive");
        }

        // The server has stopped: the configuration call at the start fails.
        Phone.Start();
        Assert.Equal("Error", Dialogs.Top?.Title);
        Answer("Connection refused");
    }

    [Fact]
    public async Task AnExpiredAccessTokenIsRefreshedBeforeTheCallAndAfterTheServerRefusesIt()
    {
        // With one-second access tokens, the sleep of 1.5 seconds below lets the server refuse the
        // token while the app's stored expiry may still look valid.
        await using var server = await TestServer.StartAsync(data => data["settings"]!["accessTokenSeconds"] = 1);
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        var services = phone.App.MauiApp.Services;
        var tokens = services.GetRequiredService<IAccessTokenManager>();
        var client = services.GetRequiredService<AbpApiClient>();
        var first = tokens.GetAccessToken();

        // The server no longer takes the token, though the app thinks it still good: 401, refresh, again.
        Thread.Sleep(1500);
        Assert.NotNull(await client.GetAsync<object>("api/services/app/Mobile/GetAnnouncements"));
        // A different token after the call shows the client refreshed after the 401 and retried,
        // returning a result instead of failing.
        Assert.NotEqual(first, tokens.GetAccessToken());

        // The app's own clock says it has expired: refreshed before the call.
        var result = (AbpAuthenticateResultModel)tokens.AuthenticateResult;
        // Moving the stored expiry a minute into the past makes the client refresh before sending.
        // The check after the call relies on the refresh writing the new expiry into this same
        // result object.
        result.AccessTokenExpireDate = DateTime.Now.AddMinutes(-1);
        Assert.NotNull(await client.GetAsync<object>("api/services/app/Mobile/GetAnnouncements"));
        Assert.True(result.AccessTokenExpireDate > DateTime.Now);
    }
}
