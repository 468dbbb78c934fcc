/*
 * Tests the student's diary end to end. Each test starts a TestServer, in some tests after adding
 * diary entries to its seed JSON, then starts a Phone, logs the student in and taps through the
 * diary. Assertions check the rendered screen text and the page's view model. Seeded lessons are
 * placed by day offsets from today, so every expected date is computed from DateTime.Today or
 * DateTime.Now. TapExactly and Lesson are helpers the tests share.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Host;
using RenriRen.Server;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.Courses.ViewModel;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;

namespace RenriRen.Tests;

public class DiaryTests
{
    /// <summary>
    /// User name of the seeded student; every login here pairs it with "Student#1".
    /// </summary>
    const string Student = "100120001";

    /// <summary>Taps the thing whose whole text is <paramref name="text"/> (a lesson's button, not the lesson).</summary>
    static string TapExactly(Phone phone, string text)
    {
        // Show is called before Screen.Items is read, so the items searched are those of the page
        // as it is now.
        phone.Show();
        // FirstOrDefault keeps screen order, so if several items have exactly this text, the
        // topmost one is tapped.
        var item = phone.Screen.Items.FirstOrDefault(i => i.Text == text);
        // The failure message includes a fresh dump of the screen, so a missing button shows what
        // was there instead.
        Assert.True(item != null, $"no \"{text}\" on the screen:\n{phone.Show()}");
        // Taps by the item's number and returns the screen text that follows the tap.
        return phone.Screen.Command($"tap {item.Number}");
    }

    /// <summary>A lesson of Β1 (course 3) on <paramref name="day"/> days from today.</summary>
    static JsonObject Lesson(int id, int day, string start, string end) => new()
    {
        ["id"] = id, ["tenantId"] = 1, ["academicPeriodId"] = 2, ["courseId"] = 3, ["lessonId"] = 2, ["teacherId"] = 1,
        ["day"] = day, ["start"] = start, ["end"] = end, ["classRoom"] = "Αίθουσα 9", ["isCancelled"] = false,
        ["absencesSubmitted"] = false,
    };

    [Fact]
    public async Task J19_TheDayShowsItsLessonsInOrderAndThePickerMarksTheShownMonthsDays()
    {
        // nextMonth is the first day of next month. early and late are its 5th and 10th, so both
        // always fall in the month the picker reaches with one "›".
        var today = DateTime.Today;
        var nextMonth = new DateTime(today.Year, today.Month, 1).AddMonths(1);
        var (early, late) = (nextMonth.AddDays(4), nextMonth.AddDays(9));
        await using var server = await TestServer.StartAsync(data =>
        {
            var entries = data["diaryEntries"]!.AsArray();
            // (early - today).Days turns the date into the day offset the seed expects. For
            // example, if today is the 20th of a 30-day month, early is 15 days ahead.
            entries.Add(Lesson(901, (early - today).Days, "13:00", "13:45"));
            // Entries 901 and 902 share a day and are seeded with the later start first, so the
            // order asserted below shows that the screen sorts by start time.
            entries.Add(Lesson(902, (early - today).Days, "08:00", "08:45"));
            entries.Add(Lesson(903, (late - today).Days, "10:00", "10:45"));
        });
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        var screen = phone.Tap("DiaryViewClicked");
        Assert.IsType<DiaryParentAndStudentView>(phone.Page);
        // Before any pick, the diary shows today's seeded lessons in start order.
        Phone.AssertInOrder(screen, "08:15 | 09:00", "09:10 | 09:55", "12:00 | 12:45");

        // Opens the date picker on the current month.
        phone.Tap("new_diary_icon");
        // Β1 has lessons on each day from 3 days ago to 3 days ahead.
        Assert.Equal(Enumerable.Range(-3, 7).Select(d => today.AddDays(d)).Where(d => d.Month == today.Month), phone.MarkedDays());

        // "›" moves the picker to next month, where only the two seeded days should be marked.
        phone.Tap("›");
        Assert.Equal([early, late], phone.MarkedDays());

        // Picking a day closes the picker, which is why no popup may remain afterwards.
        screen = phone.TapDay(early);
        Assert.Empty(CommunityToolkit.Maui.Views.Popup.CurrentPopups);
        // .Date drops the time of day, because only the day itself must follow the pick.
        Assert.Equal(early, ((DiaryParentAndStudentViewModel)phone.Page.BindingContext).Date.Date);
        // The day's number comes first, then both of that day's lessons in start order.
        Phone.AssertInOrder(screen, early.Day.ToString(), "08:00 | 08:45", "13:00 | 13:45");
        Assert.DoesNotContain("08:15 | 09:00", screen);
    }

    [Fact]
    public async Task TwoDaysPickedQuicklyShowOnlyTheLastDaysLessons()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        phone.Tap("DiaryViewClicked");
        // The view model is taken from the page so that its list can be read after the two quick
        // picks.
        var diary = (DiaryParentAndStudentViewModel)phone.Page.BindingContext;
        // Records the start times of today's lessons, which should be the only ones left at the
        // end.
        var today = diary.ClassInfo.Select(c => c.LessonStart).ToList();

        // Yesterday and then today again, the second pick before the first day's lessons have come.
        UiLoop.Main.Invoke(() => { diary.Date = DateTime.Today.AddDays(-1); diary.Date = DateTime.Today; });
        // The two picks are made in one UI-loop call, so yesterday's reply can arrive after
        // today's pick. If that reply replaced the list, the comparison below would fail.
        phone.Show();
        Assert.Equal(today, diary.ClassInfo.Select(c => c.LessonStart));
    }

    [Fact]
    public async Task J20_ALessonOpensItsInstructionsPdfVideoAndWhileLiveItsLink()
    {
        var now = DateTime.Now;
        // from is the later of ten minutes ago and midnight, and to is the earlier of 35 minutes
        // ahead and 23:59 (1439 minutes). The lesson therefore covers now and stays within today.
        // At 00:05, from is 00:00; at 23:50, to is 23:59.
        var (from, to) = (new[] { now.AddMinutes(-10), now.Date }.Max(), new[] { now.AddMinutes(35), now.Date.AddMinutes(1439) }.Min());
        await using var server = await TestServer.StartAsync(data =>
        {
            var zoom = data["diaryEntries"]!.AsArray().Single(e => (int)e!["id"]! == 39)!; // Φυσική of Β1 over Zoom
            (zoom["day"], zoom["start"], zoom["end"]) = (0, from.ToString("HH:mm"), to.ToString("HH:mm"));
        });
        // Reads the stored file's bytes from the server's School, so the PDF shown in the popup
        // can be compared byte for byte.
        var pdf = server.Services.GetRequiredService<School>().Binary(Guid.Parse("10010000-0000-4000-8000-000000000010"), 1).Bytes;
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        phone.Tap("DiaryViewClicked");
        // Cleared so that only the URL opened by the Live tap is checked.
        DeviceServices.OpenedUrls.Clear();
        // "Live" is offered only because the lesson was seeded to be running now.
        TapExactly(phone, "Live");
        // Only the prefix up to "uname=" is compared; the part appended after it is not checked.
        Assert.Contains(DeviceServices.OpenedUrls, u => u.StartsWith("https://zoom.us/j/123456789?pwd=pass1&uname="));

        var yesterday = DateTime.Today.AddDays(-1);
        phone.Tap("new_diary_icon");
        // If today is the 1st, yesterday belongs to the previous month, so the picker must step
        // back once before the day can be tapped.
        if (yesterday.Month != DateTime.Today.Month) phone.Tap("‹");
        phone.TapDay(yesterday);
        var screen = TapExactly(phone, "Instructions");
        Assert.IsType<NotesView>(Phone.TopPopup());
        Assert.Contains("Λύστε τις ασκήσεις 1-5 από το φυλλάδιο.", screen);
        phone.Tap("Ok");
        // Ok closes the instructions popup, leaving no popup on top.
        Assert.Null(Phone.TopPopup());

        TapExactly(phone, "Pdf");
        var content = (PopupContentViewModel)Assert.IsType<PopupContentView>(Phone.TopPopup()).BindingContext;
        // The PDF loads asynchronously. The loop polls up to 50 times, 100 ms apart (about 5
        // seconds), until PdfDocument is set.
        for (var i = 0; i < 50 && content.PdfDocument == null; i++)
            Thread.Sleep(100);
        Assert.True(content.ShowPdfViewer);
        Assert.Equal(pdf, ((MemoryStream)content.PdfDocument).ToArray());
        // "back" closes the PDF popup before the video one is opened.
        phone.Screen.Command("back");

        TapExactly(phone, "Video");
        content = (PopupContentViewModel)Assert.IsType<PopupContentView>(Phone.TopPopup()).BindingContext;
        // A video goes to the web view, not the PDF viewer.
        Assert.True(content.ShowWebView);
        Assert.False(content.ShowPdfViewer);
        Assert.Equal("https://video.example.gr/mathimatika/paragogoi.mp4", content.WebViewSource);
    }
}
