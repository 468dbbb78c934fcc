/*
 * Tests the teacher's diary. The day list and picker come first. A lesson's detail page has a
 * start switch, an all-present tick, an absences popup and a notes popup. InProgress rewrites the
 * times of seeded entry 28 so that it is running now, and returns the "start | end" text used to
 * find and tap its row. Start and StartAndTickAllPresent open and start that lesson as the
 * teacher. Popup and Run let tests drive a popup's commands directly on the UI loop and await
 * them.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using MvvmHelpers.Interfaces;
using RenriRen.Host;
using RenriRen.Server;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.Courses.ViewModel;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Dtos;

namespace RenriRen.Tests;

public class TeacherDiaryTests
{
    /// <summary>
    /// Seeded user names; the teacher logs in with "Teacher#1" and the student with "Student#1".
    /// </summary>
    const string Teacher = "100110001", Student = "100120001";

    /// <summary>Today's Μαθηματικά of Β1 (entry 28) runs from 10 minutes ago for 45 minutes (within today); gives its "start | end".</summary>
    static string InProgress(JsonObject data)
    {
        var now = DateTime.Now;
        // from is the later of ten minutes ago and midnight; to is the earlier of 35 minutes ahead
        // and 23:59. The lesson therefore covers now without crossing midnight; at 23:50, for
        // example, to is 23:59.
        var (from, to) = (new[] { now.AddMinutes(-10), now.Date }.Max(), new[] { now.AddMinutes(35), now.Date.AddMinutes(1439) }.Min());
        var entry = data["diaryEntries"]!.AsArray().Single(e => (int)e!["id"]! == 28)!;
        (entry["start"], entry["end"]) = (from.ToString("HH:mm"), to.ToString("HH:mm"));
        // The returned text matches the start of the lesson's row on the diary screen.
        return $"{from:HH:mm} | {to:HH:mm}";
    }

    /// <summary>As the teacher, opens <paramref name="lesson"/> from the diary tab and starts it.</summary>
    static void Start(Phone phone, string lesson)
    {
        phone.LogIn(Teacher, "Teacher#1");
        phone.Tap("DiaryViewClicked");
        phone.Tap(lesson);
        // Flipping the switch from off starts the lesson.
        phone.Tap("switch off");
    }

    /// <summary>As the teacher, opens <paramref name="lesson"/> from the diary tab, starts it and ticks all present.</summary>
    static void StartAndTickAllPresent(Phone phone, string lesson)
    {
        Start(phone, lesson);
        // Ticks the all-present box.
        phone.Tap("[ ]");
    }

    [Fact]
    public async Task J26_TheDiaryShowsTheDaysLessonsAndThePickerMarksTheTeachersDaysAndReloadsThePickedDay()
    {
        var today = DateTime.Today;
        // The first of next month plus 6 days: the 7th of next month.
        var day = new DateTime(today.Year, today.Month, 1).AddMonths(1).AddDays(6);
        // One extra lesson on that day, so it is the only day marked in that month.
        await using var server = await TestServer.StartAsync(data => data["diaryEntries"]!.AsArray().Add(JsonNode.Parse($$"""
            {"id": 901, "tenantId": 1, "academicPeriodId": 2, "courseId": 4, "lessonId": 1, "teacherId": 1, "day": {{(day - today).Days}},
             "start": "13:00", "end": "13:45", "classRoom": "Αίθουσα 9", "isCancelled": false, "absencesSubmitted": false}
            """)));
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        var screen = phone.Tap("DiaryViewClicked");
        Assert.IsType<DiaryView>(phone.Page);
        // Today's lessons are listed in start order, each with its subject.
        Phone.AssertInOrder(screen, "08:15 | 09:00 | Μαθηματικά", "10:15 | 11:00 | Μαθηματικά", "12:00 | 12:45 | Φυσική");

        // The day header "dd | " opens the date picker.
        phone.Tap($"{today:dd} | ");
        // The teacher has lessons on each day from 3 days ago to 3 days ahead.
        Assert.Equal(Enumerable.Range(-3, 7).Select(d => today.AddDays(d)).Where(d => d.Month == today.Month), phone.MarkedDays());
        phone.Tap("›");
        // Next month shows only the seeded day.
        Assert.Equal([day], phone.MarkedDays());

        screen = phone.TapDay(day);
        // Picking the day closes the picker and reloads the diary for it.
        Assert.Empty(CommunityToolkit.Maui.Views.Popup.CurrentPopups);
        Assert.Equal(day, ((DiaryViewModel)phone.Page.BindingContext).Date.Date);
        Assert.Contains("13:00 | 13:45", screen);
        Assert.DoesNotContain("08:15 | 09:00", screen);
    }

    [Fact]
    public async Task J27_AbsencesTakenInALessonInProgressShowInTheStudentsAbsences()
    {
        var lesson = "";
        // The seed callback stores the lesson's times, and it has run by the time StartAsync
        // finishes.
        await using var server = await TestServer.StartAsync(data => lesson = InProgress(data));
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        phone.Tap("DiaryViewClicked");
        phone.Tap(lesson);
        Assert.IsType<DiaryDetailedView>(phone.Page);
        phone.Tap("switch off");
        phone.Tap("LessonAbsences");
        // Marks student 1 absent.
        phone.TapWhere(c => c is StudentAbsenceItem { StudentId: 1 });
        phone.Tap("Save");
        var screen = phone.Tap("OnBackIconClicked");
        // The lesson's row now shows that it is in progress and that absences were taken.
        Assert.Contains($"{lesson} | Μαθηματικά | Θεωρία | Αίθουσα 12 · Β1 | InProgress | AbsencesTaken", screen);

        phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        screen = phone.Tap("GroupsViewClicked"); // the student's Absences tab
        // The student's row joins the times with " - " instead of " | ".
        Assert.Contains($"{lesson.Replace(" | ", " - ")} | Μαθηματικά | Α", screen);
    }

    [Fact]
    public async Task AllPresentFromTheDiaryTabMarksTheLessonsAbsencesTaken()
    {
        // The diary opened from its tab holds today with the time of day.
        var lesson = "";
        await using var server = await TestServer.StartAsync(data => lesson = InProgress(data));
        var phone = Phone.Start();
        StartAndTickAllPresent(phone, lesson);
        // Ticking all present is enough for the row to show AbsencesTaken.
        Assert.Contains($"{lesson} | Μαθηματικά | Θεωρία | Αίθουσα 12 · Β1 | InProgress | AbsencesTaken", phone.Tap("OnBackIconClicked"));
    }

    [Fact]
    public async Task ALessonOpenedAfterAStartedOneIsNeitherStartedNorAllPresent()
    {
        var lesson = "";
        await using var server = await TestServer.StartAsync(data => lesson = InProgress(data));
        var phone = Phone.Start();
        StartAndTickAllPresent(phone, lesson);
        phone.Tap("OnBackIconClicked");

        // Opens a different lesson after the first was started and ticked.
        var screen = phone.Tap("· Β2");
        Assert.Contains("switch off", screen);
        // The new lesson shows the switch off and the box unticked, so neither state carries over.
        Assert.Contains("[ ]", screen);
        phone.Tap("OnBackIconClicked");
        // Reopening it still shows it not started.
        Assert.Contains("switch off", phone.Tap("· Β2"));
    }

    /// <summary>
    /// Casts the binding context of the popup on top.
    /// </summary>
    static T Popup<T>() => (T)Phone.TopPopup().BindingContext;

    /// <summary>Runs <paramref name="command"/> on the UI thread as a tap does, and gives its task.</summary>
    static Task Run(System.Windows.Input.ICommand command) => UiLoop.Main.InvokeAsync(() => ((IAsyncCommand)command).ExecuteAsync());

    [Fact]
    public async Task TheAbsencesOpenForALessonCancelledSinceItsPageWasOpened()
    {
        var lesson = "";
        await using var server = await TestServer.StartAsync(data => lesson = InProgress(data));
        var phone = Phone.Start();
        Start(phone, lesson);
        // The lesson is cancelled on the server after its page has already opened.
        server.Services.GetRequiredService<School>().DiaryEntries.Single(e => e.Id == 28).IsCancelled = true;
        phone.Tap("LessonAbsences");
        // The absences popup still opens for that lesson.
        Assert.IsType<StudentAbsenceView>(Phone.TopPopup());
    }

    [Fact]
    public async Task ALessonOpenedFromTheDashboardShowsItsStateNowOnTheServer()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        // Cancelled before the dashboard row is tapped.
        server.Services.GetRequiredService<School>().DiaryEntries.Single(e => e.Id == 28).IsCancelled = true;
        phone.Tap("08:15 | 09:00 | Μαθηματικά");
        // The page shows Cancelled, the lesson's state now on the server.
        Assert.Equal(DiaryState.Cancelled, ((DiaryDetailedViewModel)phone.Page.BindingContext).SelectedLesson.LessonState);
    }

    [Fact]
    public async Task TheAbsencesCommandEndsWhenTheAbsencesAreSaved()
    {
        var lesson = "";
        await using var server = await TestServer.StartAsync(data => lesson = InProgress(data));
        var phone = Phone.Start();
        Start(phone, lesson);
        // The command is started but not awaited; it stays pending while its popup is open.
        var absences = Run(((DiaryDetailedViewModel)phone.Page.BindingContext).AbsencesCommand);
        phone.Show();
        var popup = Popup<StudentAbsenceViewModel>();
        popup.StudentAbsences.Single(a => a.StudentId == 1).HasAbsence = true;
        // Saving the popup's absences should let the pending command finish.
        await Run(popup.SaveStudentAbsencesCommand);
        // Awaiting the command proves that it has ended.
        await absences;
        // The absence was stored on the server for entry 28.
        Assert.Contains(server.Services.GetRequiredService<School>().Absences, a => a.DiaryEntryId == 28 && a.StudentId == 1);
    }

    [Fact]
    public async Task ASecondSaveOrCancelOfAnOpenPopupIsIgnored()
    {
        var lesson = "";
        await using var server = await TestServer.StartAsync(data => lesson = InProgress(data));
        var phone = Phone.Start();
        Start(phone, lesson);

        phone.Tap("LessonAbsences");
        var absences = Popup<StudentAbsenceViewModel>();
        await Run(absences.SaveStudentAbsencesCommand);
        // The second save of the same popup must be ignored.
        await Run(absences.SaveStudentAbsencesCommand);

        phone.Tap("PersonalNotes");
        var notes = Popup<NotesViewModel>();
        notes.Notes = "Φέρτε διαβήτη.";
        await Run(notes.SaveNotesCommand);
        // Cancel after saving must not undo the notes.
        await Run(notes.CancelCommand);
        // The row shows both the absences and the personal notes.
        Assert.Contains($"{lesson} | Μαθηματικά | Θεωρία | Αίθουσα 12 · Β1 | InProgress | AbsencesTaken | PersonalNotes", phone.Tap("OnBackIconClicked"));
    }
}
