using RenriRen.Host;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.Teacher.ViewModel;

namespace RenriRen.Tests;

public class TeacherGradesTests
{
    /// <summary>The listed evaluations as "date course | lesson evaluation", top to bottom.</summary>
    static List<string> Rows(Phone phone)
    {
        phone.Show();
        return ((TeacherGradesViewModel)Assert.IsType<GradesView>(phone.Page).BindingContext).Grades
            .Select(g => $"{g.EvaluationDate:dd.MM} {g.CourseAndLesson} {g.Evaluation}").ToList();
    }

    static string TypeAfter(Phone phone, string text, int offset, string value)
    {
        phone.Show();
        // Types into the item numbered offset after the one holding text, for example the grade
        // field beside a student's name.
        return phone.Screen.Command($"type {phone.Screen.Number(text) + offset} {value}");
    }

    static Phone TeacherOnGrades()
    {
        var phone = Phone.Start();
        phone.LogIn("100110001", "Teacher#1");
        phone.Tap("GradesViewClicked");
        return phone;
    }

    [Fact]
    public async Task J29_TheTeacherEditsAnEvaluationsGradeAndRemarkAndTheStudentSeesTheNewGrade()
    {
        await using var server = await TestServer.StartAsync();
        var phone = TeacherOnGrades();
        var dates = ((TeacherGradesViewModel)phone.Page.BindingContext).Grades.Select(g => g.EvaluationDate).ToList();
        // Newest first.
        Assert.Equal(5, dates.Count); // the current year's evaluations of Β1 and Β2
        Assert.Equal(dates.OrderByDescending(d => d), dates);

        phone.TapAfter("Β1 | Μαθηματικά | Διαγώνισμα", 1);
        Assert.IsType<TeacherGradesDetailsView>(phone.Page);
        TypeAfter(phone, "Μαρία Αντωνίου", 1, "18.5");
        phone.TapAfter("Μαρία Αντωνίου", 2); // the remark icon opens the notes popup
        phone.Type("TypeSomething", "Καλή πρόοδος");
        phone.Tap("Save");
        // The first Save closes the notes popup, and the second saves the evaluation's grades.
        phone.Tap("Save");
        Assert.Equal("GradesHaveBeenSavedSuccessfully", Dialogs.Top?.Message);
        phone.Tap("Ok");

        // Opened again from the reloaded list, the evaluation holds the saved grade and remark.
        phone.TapAfter("Β1 | Μαθηματικά | Διαγώνισμα", 1);
        var row = ((TeacherGradesDetailsViewModel)phone.Page.BindingContext).StudentGrades.Single(s => s.StudentFirstName == "Μαρία");
        // Grade and remark are kept as typed strings.
        Assert.Equal(("18.5", "Καλή πρόοδος"), (row.CurrentGradeValue, row.CurrentNotes));

        phone = Phone.Start();
        phone.LogIn("100120001", "Student#1");
        Assert.Contains("Μαθηματικά | Διαγώνισμα | 18.5/20", phone.Tap("GradesViewClicked"));
    }

    [Fact]
    public async Task AGradeAboveTheMaximumIsRefusedAndNothingOfTheEvaluationIsSaved()
    {
        await using var server = await TestServer.StartAsync();
        var phone = TeacherOnGrades();
        phone.TapAfter("Β1 | Μαθηματικά | Διαγώνισμα", 1);
        TypeAfter(phone, "Μαρία Αντωνίου", 1, "16");
        // 21 is above the maximum of 20, so the whole evaluation is refused, the valid 16
        // included.
        TypeAfter(phone, "Γιάννης Κωνσταντίνου", 1, "21");
        phone.Tap("Save");
        Assert.Equal("EnterAValidGradeMaxGradeValue20", Dialogs.Top?.Message);
        phone.Tap("Ok");
        Assert.IsType<TeacherGradesDetailsView>(phone.Page);

        phone.Screen.Back();
        phone.TapAfter("Β1 | Μαθηματικά | Διαγώνισμα", 1);
        var grades = ((TeacherGradesDetailsViewModel)phone.Page.BindingContext).StudentGrades.Select(s => s.CurrentGradeValue);
        // The seeded grades are unchanged.
        Assert.Equal(new[] { "17", "14.5", "19" }, grades); // Μαρία's 16 was not sent either
    }

    [Fact]
    public async Task AFilterWithoutGradesEmptiesTheListAndClearGoesBackToTheCurrentYear()
    {
        await using var server = await TestServer.StartAsync();
        var phone = TeacherOnGrades();
        var all = Rows(phone);

        phone.Tap("Grades"); // the filter header
        phone.Tap("Lesson");
        phone.Tap("Φυσική"); // taught to Β1, not graded yet
        phone.Tap("Apply");
        Assert.Empty(Rows(phone));

        phone.Tap("Grades");
        phone.Tap("ClearFilters");
        phone.Tap("Apply");
        // Clearing restores the unfiltered current-year list, in the same order.
        Assert.Equal(all, Rows(phone));
    }

    [Fact]
    public async Task BetweenSchoolYearsTheFilterStartsOnTheFirstListedYearAndApplies()
    {
        // The current school year ended yesterday, so the teacher has no current year.
        await using var server = await TestServer.StartAsync(data => data["academicPeriods"]![1]!["endDay"] = -1);
        var phone = TeacherOnGrades();
        phone.Tap("Grades");
        phone.Tap("Apply");
        // With no current year, the filter starts on the first listed year, and Apply lists that
        // year's grades.
        var rows = Rows(phone); // last year's: Α1's
        Assert.NotEmpty(rows);
        Assert.All(rows, r => Assert.Contains("Α1", r));
    }
}
