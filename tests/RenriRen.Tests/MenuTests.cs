/*
 * Tests the side menu and the pages it opens: announcements, the terms, privacy and contact pages,
 * the theme, and notifications. Menu opens the menu with the burger button and then taps an entry.
 * TapOf taps the item following a given row. Theme reads which theme dictionary is merged into the
 * application's resources.
 */
using RenriRen.Host;
using RenriRen.Shared.Area.Dashboard.View;
using RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;
using RenriRen.Shared.Area.Notifications.View;

namespace RenriRen.Tests;

public class MenuTests
{
    const string Teacher = "100110001", Student = "100120001";

    /// <summary>
    /// Starts a phone and logs in. keepSession is passed to Phone.Start, so a later phone can reuse
    /// the session.
    /// </summary>
    static Phone LogIn(string userName, string password, bool keepSession = false)
    {
        var phone = Phone.Start(keepSession);
        phone.LogIn(userName, password);
        return phone;
    }

    static string Menu(Phone phone, string entry)
    {
        phone.Tap("OnBurgerClicked");
        return phone.Tap(entry);
    }

    /// <summary>Taps the numbered thing after the first one holding <paramref name="text"/> whose text starts with <paramref name="start"/>.</summary>
    static string TapOf(Phone phone, string text, string start)
    {
        phone.Show();
        var items = phone.Screen.Items;
        // SkipWhile stops at the first item containing text; Skip(1) steps past that item; First
        // then takes the next item starting with start. With "" this is simply the next item.
        // First throws if no such item follows.
        var item = items.SkipWhile(i => !i.Text.Contains(text)).Skip(1).First(i => i.Text.StartsWith(start));
        return phone.Screen.Command($"tap {item.Number}");
    }

    /// <summary>
    /// Single fails if more than one dictionary is merged, so a theme change must replace the
    /// dictionary rather than add to it.
    /// </summary>
    static string Theme() => Application.Current!.Resources.MergedDictionaries.Single().GetType().Name;

    [Fact]
    public async Task J14_AnnouncementsAreListedNewestFirstAndOneOpensWithItsText()
    {
        await using var server = await TestServer.StartAsync();
        var phone = LogIn(Teacher, "Teacher#1");

        var screen = Menu(phone, "NewsAndAnnouncements");
        Assert.IsType<NewsAndAnnouncementsView>(phone.Page);
        // Announcements are listed newest first, in this order.
        Phone.AssertInOrder(screen, "Ενημέρωση γονέων", "Εκδρομή", "Έναρξη εγγραφών");

        screen = phone.Tap("Εκδρομή");
        Assert.IsType<AnnouncementDetailView>(phone.Page);
        Assert.Contains("Η ημερήσια εκδρομή θα γίνει την επόμενη εβδομάδα.", screen);
    }

    [Fact]
    public async Task J15_TermsPrivacyAndContactShowTheSchoolsDetailsAndTheContactButtonsOpenThem()
    {
        // Sets the first tenant's phone in the seed so that the contact page's number can be
        // checked.
        await using var server = await TestServer.StartAsync(data => data["tenants"]![0]!["phone"] = "+30 210 5550000");
        var phone = LogIn(Student, "Student#1");

        Assert.Contains("Όροι χρήσης:", Menu(phone, "TermsAndConditions"));
        // Back returns from each page so that the next Menu call starts from the same place.
        phone.Screen.Back();
        Assert.Contains("Πολιτική απορρήτου:", Menu(phone, "PrivacyPolicy"));
        phone.Screen.Back();
        var screen = Menu(phone, "Contact");
        Assert.IsType<ContactView>(phone.Page);
        Assert.Contains("+30 210 5550000", screen);

        // Cleared so that only the three icon taps are recorded.
        DeviceServices.OpenedUrls.Clear();
        phone.Tap("phone_icon");
        phone.Tap("email_icon");
        phone.Tap("website_icon");
        // The URLs must appear in the same order as the taps.
        Assert.Equal(new[] { "tel:+30 210 5550000", "mailto:info@lykeio-pelsanias.example.gr", "https://lykeio-pelsanias.example.gr/" },
            DeviceServices.OpenedUrls);
    }

    [Fact]
    public async Task J17_TheChosenThemeIsAppliedAndAgainAtTheNextStartForThatUserOnly()
    {
        await using var server = await TestServer.StartAsync();
        var phone = LogIn(Teacher, "Teacher#1");
        // A user with no saved choice gets BaseTheme.
        Assert.Equal("BaseTheme", Theme());

        Menu(phone, "Theme");
        phone.Tap("DarkTheme");
        Assert.Equal("DarkTheme", Theme());

        // A restart with the kept session lands on the dashboard and applies the saved dark theme
        // again.
        phone = Phone.Start(keepSession: true);
        Assert.IsType<DashboardView>(phone.Page);
        Assert.Equal("DarkTheme", Theme());

        // Another user of the same phone keeps the light theme.
        Menu(phone, "LogOut");
        // After logout, another user on the same phone gets BaseTheme, so the choice is stored per
        // user.
        phone = LogIn(Student, "Student#1", keepSession: true);
        Assert.Equal("BaseTheme", Theme());
    }

    [Fact]
    public async Task J18_NotificationsNewestFirstOpeningOneMarksItReadAndASwipeDeletesOne()
    {
        await using var server = await TestServer.StartAsync();
        var phone = LogIn(Student, "Student#1");

        var screen = phone.Tap("NotificationViewClicked");
        Assert.IsType<NotificationsView>(phone.Page);
        // Notifications are listed newest first.
        Phone.AssertInOrder(screen, "Οδηγίες μαθήματος", "Νέα απουσία", "Νέος βαθμός");

        // "" matches the next item after the notification row, which opens it.
        TapOf(phone, "Νέα απουσία", "");
        Assert.IsType<NotificationDetailedView>(phone.Page);
        phone.Screen.Back();
        screen = phone.Tap("DashboardButtonClicked");
        Assert.Contains("Οδηγίες μαθήματος", screen);
        // Once read, the notification no longer shows on the dashboard.
        Assert.DoesNotContain("Νέα απουσία", screen);

        phone.Tap("NotificationViewClicked");
        // "swipe:" picks the row's swipe action, which deletes the notification.
        TapOf(phone, "Νέος βαθμός", "swipe:");
        phone.Tap("DashboardButtonClicked");
        screen = phone.Tap("NotificationViewClicked");
        // The deleted notification is gone from the list after reopening.
        Phone.AssertInOrder(screen, "Οδηγίες μαθήματος", "Νέα απουσία");
        Assert.DoesNotContain("Νέος βαθμός", screen);
    }
}
