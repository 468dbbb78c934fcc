/*
 * Drives the app as a student or a parent on the absences page. It checks that the filter's year,
 * lesson and absence type change both the rows listed and the justified and unjustified hour
 * totals. It also checks that a parent's choice of child carries over to the diary, grades and
 * absences tabs and to the lessons the filter offers. Each test starts its own server, then a
 * fresh phone that must log in, so no choice or session leaks between tests.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Server;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;

namespace RenriRen.Tests;

public class AbsencesTests
{
    const string Student = "100120001", Parent = "100130001";

    /// <summary>
    /// Fails the test unless the page shown is an AbsencesView. J24 takes this view model once and
    /// reads its totals again after each Apply, so it relies on the page keeping the same binding
    /// context across filter changes.
    /// </summary>
    static AbsencesViewModel Absences(Phone phone) => (AbsencesViewModel)Assert.IsType<AbsencesView>(phone.Page).BindingContext;

    /// <summary>Sets the filter page's picker whose hint holds <paramref name="hint"/> to <paramref name="choice"/>.</summary>
    static void Pick(Phone phone, string hint, string choice)
    {
        // The first tap opens the picker found by its hint; the second taps the first thing on
        // screen whose text holds the choice, so a choice must not share text with anything above
        // it.
        phone.Tap(hint);
        phone.Tap(choice);
    }

    [Fact]
    public async Task J24_TheListAndItsTotalsFollowTheChosenYearLessonAndType()
    {
        // Μαρία also has a justified absence of two hours in Νεοελληνική Γλώσσα last year.
        await using var server = await TestServer.StartAsync(data =>
        {
            // The added diary entry sits in academic period 1 and has absences submitted. The
            // two-hour absence on it is later counted as justified once last year is picked,
            // giving 2 justified hours, 0 unjustified and 1 row.
            data["diaryEntries"]!.AsArray().Add(JsonNode.Parse("""
                {"id": 900, "tenantId": 1, "academicPeriodId": 1, "courseId": 1, "lessonId": 3, "teacherId": 2, "day": -300,
                 "start": "09:10", "end": "09:55", "classRoom": "Αίθουσα 2", "isCancelled": false, "absencesSubmitted": true}
                """));
            data["absences"]!.AsArray().Add(JsonNode.Parse("""{"id": 900, "diaryEntryId": 900, "studentId": 1, "absenceTypeId": 1, "hours": 2}"""));
        });
        var school = server.Services.GetRequiredService<School>();
        // Both period names come from the server's School model, so the test picks and looks for
        // whatever text the data holds for periods 2 and 1.
        var (thisYear, lastYear) = (school.AcademicPeriods.Single(p => p.Id == 2).Name, school.AcademicPeriods.Single(p => p.Id == 1).Name);
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");

        var screen = phone.Tap("GroupsViewClicked");
        var absences = Absences(phone);
        Assert.Contains(thisYear, screen);
        // Justified hours, unjustified hours and row count are compared as one tuple. The hours
        // are written as decimals (0m, 2m) so they equal the view model's decimal values.
        Assert.Equal((0m, 2m, 2), (absences.JustifiedAbsences!.Value, absences.UnjustifiedAbsences!.Value, absences.AbsencesList.Count));

        phone.Tap("filter_icon");
        Pick(phone, "AcademicPeriod", lastYear);
        screen = phone.Tap("Apply");
        Assert.Contains(lastYear, screen);
        Assert.Contains("09:10 - 09:55 | Νεοελληνική Γλώσσα | Δ", screen);
        Assert.Equal((2m, 0m, 1), (absences.JustifiedAbsences!.Value, absences.UnjustifiedAbsences!.Value, absences.AbsencesList.Count));

        phone.Tap("filter_icon");
        // The year is picked again explicitly before the lesson and type are narrowed. With all
        // three set, only one Μαθηματικά absence of one unjustified hour is left.
        Pick(phone, "AcademicPeriod", thisYear);
        Pick(phone, "Lesson", "Μαθηματικά");
        Pick(phone, "AbsenceType", "ΑΔΙΚΑΙΟΛΟΓΗΤΗ");
        screen = phone.Tap("Apply");
        Assert.Contains("08:15 - 09:00 | Μαθηματικά | Α", screen);
        Assert.Equal((0m, 1m, 1), (absences.JustifiedAbsences!.Value, absences.UnjustifiedAbsences!.Value, absences.AbsencesList.Count));
    }

    [Fact]
    public async Task J25_AParentSwitchesChildOnTheDiaryGradesAndAbsencesPages()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Parent, "Parent#1");

        // Today's lessons: Β1 has Φυσική, Β2 Πληροφορική; Μαρία's grades 17 and 16, Νίκος's 18 and 15; Μαρία was
        // absent at 09:10, Νίκος at 10:15.
        foreach (var (tab, maria, nikos) in new[] { ("DiaryViewClicked", "Φυσική", "Πληροφορική"), ("GradesViewClicked", "17/20", "18/20"),
            ("GroupsViewClicked", "09:10 - 09:55", "10:15 - 11:00") })
        {
            // Each tab opens on the parent's first child, so Μαρία's text must be there before
            // switching.
            var screen = phone.Tap(tab);
            Assert.Contains(maria, screen);
            // Tapping the shown child's name opens the chooser; tapping the other name switches.
            // The DoesNotContain check below proves the page replaced Μαρία's rows instead of
            // adding Νίκος's beside them.
            phone.Tap("Μαρία Αντωνίου");
            screen = phone.Tap("Νίκος Αντωνίου");
            Assert.Contains(nikos, screen);
            Assert.DoesNotContain(maria, screen);
        }
    }

    [Fact]
    public async Task TheFilterOffersTheLessonsOfTheChildNowChosen()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Parent, "Parent#1");
        phone.Tap("GroupsViewClicked");
        phone.Tap("filter_icon");
        Assert.Contains("Φυσική", phone.Tap("Lesson")); // Β1's
        // Two backs close the lesson picker and then the filter page, returning to the absences
        // page where the child can be switched.
        phone.Screen.Command("back");
        phone.Screen.Command("back");

        phone.Tap("Μαρία Αντωνίου");
        phone.Tap("Νίκος Αντωνίου");
        // The filter is reopened after the switch, so its lesson list must be rebuilt for Νίκος's
        // group rather than kept from the first opening.
        phone.Tap("filter_icon");
        var screen = phone.Tap("Lesson");
        Assert.Contains("Πληροφορική", screen);
        Assert.DoesNotContain("Φυσική", screen);
    }
}
