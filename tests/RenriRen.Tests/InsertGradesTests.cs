/*
 * Tests the teacher's entry of new grades. Choose walks from the Grades tab through the academic
 * period, grade period, group and evaluation. Answer dismisses the alert on top and returns its
 * message key. The tests check the rules the app keeps: an evaluation that may not repeat and is
 * already graded in that group and grade period is refused, a grade above the maximum is refused,
 * and a saved grade appears in the grade list, in the group's student view and for the student.
 */
using RenriRen.Host;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.Teacher.ViewModel;

namespace RenriRen.Tests;

public class InsertGradesTests
{
    /// <summary>From the teacher's Grades tab: the current year, <paramref name="gradePeriod"/>, <paramref name="group"/> and <paramref name="evaluation"/>.</summary>
    static string Choose(Phone phone, string gradePeriod, string group, string evaluation)
    {
        phone.Tap("GradesViewClicked");
        phone.Tap("NewGradeEntry");
        // Single asserts that the current year is the only academic period offered; its name is
        // then tapped.
        phone.TapAfter(((TeacherGradesChooseAcademicPeriodViewModel)phone.Page.BindingContext).AcademicPeriod.Single().Name, 1);
        phone.TapAfter(gradePeriod, 1);
        phone.TapAfter(group, 1);
        return phone.TapAfter(evaluation, 1);
    }

    /// <summary>Answers the alert on the screen and gives its message.</summary>
    static string Answer()
    {
        // Dialogs.Top is the alert now on screen; NotNull fails the test if none appeared.
        var dialog = Dialogs.Top;
        Assert.NotNull(dialog);
        // Answering with the cancel button dismisses the alert.
        dialog.Answer(dialog.CancelButton);
        return dialog.Message;
    }

    [Fact]
    public async Task J30_NewGradesAreSavedAndShowInTheListTheStudentsGradesAndTheGroup()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn("100110001", "Teacher#1");
        // Β1 has its Διαγώνισμα of this grade period; the Επαναληπτικό may be given again and again.
        Choose(phone, "Α' Τετράμηνο", "Β1 | Μαθηματικά", "Διαγώνισμα");
        // The alert's message is a text key, not translated text.
        Assert.Equal("YouHaveAlreadyPassedGradesForThisEvaluation", Answer());
        // After the refusal, the evaluation list is still shown, so the repeatable evaluation can
        // be picked.
        phone.TapAfter("Επαναληπτικό Διαγώνισμα", 1);
        var page = Assert.IsType<TeacherGradesInsertNewGradeView>(phone.Page);

        // Types into the first entry field, which belongs to the first student.
        phone.Type("entry", "25"); // Μαρία's
        phone.Tap("Save");
        // 25 is above the maximum of 20, so saving is refused.
        Assert.Equal("EnterAValidGradeMaxGradeValue20", Answer());
        phone.Type("entry", "18");
        // The first of this month, minus one month, plus 9 days gives the 10th of last month.
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1).AddDays(9); // the 10th of last month
        // The date field shows today as dd/MM/yyyy; tapping it opens the picker.
        phone.Tap(DateTime.Today.ToString("dd/MM/yyyy"));
        phone.Tap("‹");
        phone.TapDay(day);
        Assert.Equal(day, ((TeacherGradesInsertNewGradeViewModel)page.BindingContext).EvaluationDate.Date);
        phone.Tap("Save");
        // Saving succeeds once the grade is valid, and it returns to the Grades list.
        Assert.Equal("GradesHaveBeenSavedSuccessfully", Answer());
        Assert.IsType<GradesView>(phone.Page);
        Assert.Contains($"{day:dd.MM.yyyy} | Α' Τετράμηνο | Β1 | Μαθηματικά | Επαναληπτικό Διαγώνισμα | 1/3", phone.Show());

        phone.Tap("GroupsViewClicked");
        phone.TapAfter("Β1 | Μαθηματικά", 1);
        phone.TapAfter("Μαρία Αντωνίου", 1);
        // The same grade, shown as 18/20, appears in the group's view of the student.
        Assert.Contains($"{day:dd.MM.yyyy} | Επαναληπτικό Διαγώνισμα | Α' Τετράμηνο | 18/20", phone.Show());

        // A fresh phone with the student logged in sees the grade in the student's own list.
        phone = Phone.Start();
        phone.LogIn("100120001", "Student#1");
        Assert.Contains($"{day:dd.MM.yyyy} | Μαθηματικά | Επαναληπτικό Διαγώνισμα | 18/20", phone.Tap("GradesViewClicked"));
    }

    [Fact]
    public async Task OnlyThisGroupsGradesOfThisGradePeriodRefuseAnEvaluationThatMayNotRepeat()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn("100110001", "Teacher#1");
        // Β2 has grades of the Επαναληπτικό (it may repeat); Β1, not Β2, has the Προφορική of Μαθηματικά.
        Choose(phone, "Α' Τετράμηνο", "Β2 | Μαθηματικά", "Επαναληπτικό Διαγώνισμα");
        // The repeatable evaluation opens the entry page even though Β2 already has grades for it.
        Assert.IsType<TeacherGradesInsertNewGradeView>(phone.Page);
        phone.Screen.Command("back");
        // The oral evaluation is graded only in Β1, so Β2 may take it.
        phone.TapAfter("Προφορική Αξιολόγηση", 1);
        Assert.IsType<TeacherGradesInsertNewGradeView>(phone.Page);
        // Β1's Διαγώνισμα is of the Α' Τετράμηνο, not of the Β'.
        phone.Screen.Command("back");
        phone.Screen.Command("back");
        // The three backs go from the entry page to the evaluations, then the groups, then the
        // grade periods.
        phone.Screen.Command("back");
        phone.TapAfter("Β' Τετράμηνο", 1);
        phone.TapAfter("Β1 | Μαθηματικά", 1);
        phone.TapAfter("Διαγώνισμα", 1);
        // No alert appears, because Β1's test was graded in the other grade period.
        Assert.Null(Dialogs.Top);
        Assert.IsType<TeacherGradesInsertNewGradeView>(phone.Page);
    }

    [Fact]
    public async Task AGradeMayReachButNotPassTheMaximum()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn("100110001", "Teacher#1");
        Choose(phone, "Α' Τετράμηνο", "Β1 | Φυσική", "Διαγώνισμα");
        phone.Type("entry", "20.5");
        phone.Tap("Save");
        // 20.5 is just above the maximum, so it is refused.
        Assert.Equal("EnterAValidGradeMaxGradeValue20", Answer());
        phone.Type("entry", "20");
        phone.Tap("Save");
        // 20 itself is accepted, so the maximum is inclusive.
        Assert.Equal("GradesHaveBeenSavedSuccessfully", Answer());
    }
}
