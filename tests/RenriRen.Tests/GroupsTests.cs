/*
 * Tests the teacher's Groups tab: the list of groups, one group's students, and one student's
 * grades, remarks and absences in that lesson. Some tests add diary entries, absences or grades to
 * the seed JSON; others change the server's School after it starts. Assertions read the binding
 * contexts of GroupStudentsView and GroupSelectedStudentGradesView. Rows are opened with
 * TapAfter(text, 1), and OpenStudent runs the whole path from login to one student.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Host;
using RenriRen.Server;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.Teacher.ViewModel;

namespace RenriRen.Tests;

public class GroupsTests
{
    /// <summary>
    /// User name of the seeded teacher; every login here pairs it with "Teacher#1".
    /// </summary>
    const string Teacher = "100110001";

    /// <summary>
    /// The IsType assertion fails before the cast if another page is shown, so a wrong navigation
    /// reports the page rather than an invalid cast.
    /// </summary>
    static GroupSelectedStudentGradesViewModel Progress(Phone phone) =>
        (GroupSelectedStudentGradesViewModel)Assert.IsType<GroupSelectedStudentGradesView>(phone.Page).BindingContext;

    /// <summary>Logs the teacher in and opens <paramref name="student"/> of the group <paramref name="group"/> ("Course | Lesson").</summary>
    static string OpenStudent(Phone phone, string group, string student)
    {
        phone.LogIn(Teacher, "Teacher#1");
        phone.Tap("GroupsViewClicked");
        // Opens the group whose row reads "Course | Lesson".
        phone.TapAfter(group, 1);
        // Returns the screen text of the student's progress page.
        return phone.TapAfter(student, 1);
    }

    [Fact]
    public async Task J28_AGroupsStudentShowsTheirGradesRemarksAndAbsencesInThatLesson()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        var screen = phone.Tap("GroupsViewClicked");
        // The teacher's groups are listed in this order.
        Phone.AssertInOrder(screen, "Β1 | Μαθηματικά", "Β1 | Φυσική", "Β2 | Μαθηματικά");

        screen = phone.TapAfter("Β1 | Μαθηματικά", 1);
        var students = ((GroupStudentsViewModel)Assert.IsType<GroupStudentsView>(phone.Page).BindingContext).Students;
        // Β1's Μαθηματικά has three students in the seed.
        Assert.Equal(3, students.Count);
        // Single also asserts that exactly one student has this first name, and NotNull asserts
        // that her photo loaded.
        Assert.NotNull(students.Single(s => s.StudentFirstName == "Μαρία").Photo);
        Assert.Contains("ΚΔ | Κατερίνα Δημητρίου", screen);

        // Μαρία in Β1's Μαθηματικά this year: 17/20, Α and a remark (not her 16 in Νεοελληνική Γλώσσα nor last year's
        // 18); one unjustified absence (the other is in Νεοελληνική Γλώσσα).
        screen = phone.TapAfter("Μαρία Αντωνίου", 1);
        var progress = Progress(phone);
        // Three entries: a remark, an oral grade and a test. Other lessons and last year are left
        // out.
        Assert.Equal(3, progress.SelectedStudentGrades.Count);
        // The list runs from the remark down to the test, in the order asserted.
        Phone.AssertInOrder(screen, "Παρατηρήσεις", "Προφορική Αξιολόγηση | Α' Τετράμηνο | Α", "Διαγώνισμα | Α' Τετράμηνο | 17/20");
        // The totals are decimals because absence hours may be fractional: (justified,
        // unjustified) here is (0, 1).
        Assert.Equal((0m, 1m), (progress.JustifiedAbsences, progress.UnjustifiedAbsences));

        // The comment icon opens the remark's text.
        screen = phone.Tap("OnCommentIconTapped");
        Assert.Contains("Πολύ καλή συμμετοχή στο μάθημα.", screen);
        // OK closes the remark, so its text leaves the screen.
        screen = phone.Tap("OK");
        Assert.DoesNotContain("Πολύ καλή συμμετοχή", screen);
    }

    /// <summary>A lesson of Β1's Μαθηματικά this year, <paramref name="day"/> days from today.</summary>
    static JsonNode Lesson(int id, int day) => JsonNode.Parse($$"""
        {"id": {{id}}, "tenantId": 1, "academicPeriodId": 2, "courseId": 3, "lessonId": 1, "teacherId": 1, "day": {{day}},
         "start": "13:00", "end": "13:45", "classRoom": "Αίθουσα 12", "isCancelled": false, "absencesSubmitted": true}
        """);

    /// <summary>A grade of Μαρία in Β1's Μαθηματικά this year.</summary>
    static JsonNode Grade(int id, int evaluationId, string value, string notes) => new JsonObject
    {
        ["id"] = id, ["tenantId"] = 1, ["studentId"] = 1, ["courseId"] = 3, ["lessonId"] = 1, ["teacherId"] = 1,
        ["academicPeriodId"] = 2, ["gradePeriodId"] = 3, ["evaluationId"] = evaluationId, ["evaluationDay"] = -1,
        ["gradeDay"] = -1, ["gradeTime"] = "12:00", ["gradeValue"] = value, ["notes"] = notes, ["effort"] = 0
    };

    [Fact]
    public async Task TheAbsenceTotalsAddEachTypesHoursInThatLesson()
    {
        // Μαρία is also absent, justified, 1.5 and 1 hours in two more lessons of Μαθηματικά, and Κατερίνα once.
        await using var server = await TestServer.StartAsync(data =>
        {
            // Two more Μαθηματικά lessons, 8 and 9 days ago, to hold the added absences.
            data["diaryEntries"]!.AsArray().Add(Lesson(900, -8));
            data["diaryEntries"]!.AsArray().Add(Lesson(901, -9));
            // An absence of type 1 is counted as justified below. Its 1.5 hours shows that hours
            // are summed, not absences counted.
            data["absences"]!.AsArray().Add(JsonNode.Parse("""{"id": 900, "diaryEntryId": 900, "studentId": 1, "absenceTypeId": 1, "hours": 1.5}"""));
            data["absences"]!.AsArray().Add(JsonNode.Parse("""{"id": 901, "diaryEntryId": 901, "studentId": 1, "absenceTypeId": 1, "hours": 1}"""));
            // Student 3's absence is in the same lesson and must not be added to the first
            // student's totals.
            data["absences"]!.AsArray().Add(JsonNode.Parse("""{"id": 902, "diaryEntryId": 901, "studentId": 3, "absenceTypeId": 2, "hours": 1}"""));
        });
        var phone = Phone.Start();
        OpenStudent(phone, "Β1 | Μαθηματικά", "Μαρία Αντωνίου");
        // Justified: 1.5 + 1 = 2.5. Unjustified stays at the seed's 1, because no absence of that
        // type was added for her.
        Assert.Equal((2.5m, 1m), (Progress(phone).JustifiedAbsences, Progress(phone).UnjustifiedAbsences));
    }

    [Fact]
    public async Task OnlyGivenGradesAndWrittenRemarksAreListed()
    {
        // Two evaluations without a grade and a remark without text, besides her three in Μαθηματικά.
        await using var server = await TestServer.StartAsync(data =>
        {
            var grades = data["grades"]!.AsArray();
            // Grades with an empty or null value and no notes must be left out of the list.
            grades.Add(Grade(900, 2, "", null));
            grades.Add(Grade(901, 3, null, null));
            grades.Add(Grade(902, 4, "", null));
        });
        var phone = Phone.Start();
        OpenStudent(phone, "Β1 | Μαθηματικά", "Μαρία Αντωνίου");
        // Only the three original entries remain, in their usual order.
        Assert.Equal(["Παρατηρήσεις", "Προφορική Αξιολόγηση", "Διαγώνισμα"], Progress(phone).SelectedStudentGrades.Select(g => g.Evaluation));
    }

    static GroupStudentsViewModel Students(Phone phone) =>
        (GroupStudentsViewModel)Assert.IsType<GroupStudentsView>(phone.Page).BindingContext;

    [Fact]
    public async Task AStudentWhosePhotoFailsToLoadIsListedWithInitialsAndSoAreTheOthers()
    {
        // The student's photo record is kept but its bytes are emptied, so loading that photo
        // fails.
        await using var server = await TestServer.StartAsync();
        // Μαρία's photo is there but the server fails to send it.
        server.Services.GetRequiredService<School>().BinaryObjects.Single(b => b.Id == Guid.Parse("10010000-0000-4000-8000-000000000003")).Bytes = null;
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        phone.Tap("GroupsViewClicked");
        phone.TapAfter("Β1 | Μαθηματικά", 1);
        // All three students are still listed, in order, each with initials.
        Assert.Equal(["ΜΑ", "ΚΔ", "ΓΚ"], Students(phone).Students.Select(s => s.NameFirstLetters));
    }

    [Fact]
    public async Task AGroupOpenedAgainWhileItsStudentsLoadListsEachStudentOnce()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Teacher, "Teacher#1");
        phone.Tap("GroupsViewClicked");
        phone.TapAfter("Β1 | Μαθηματικά", 1);
        var students = Students(phone);
        // Two OnNavigatedTo calls in one UI-loop call start a second load before the first has
        // finished.
        UiLoop.Main.Invoke(() => { students.OnNavigatedTo(); students.OnNavigatedTo(); });
        // Show is called before the list is read.
        phone.Show();
        // Each student appears once and in the seed's order, so the two loads did not add rows
        // twice.
        Assert.Equal(["Μαρία", "Κατερίνα", "Γιάννης"], students.Students.Select(s => s.StudentFirstName));
    }
}
