using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Area.Teacher.View;

namespace RenriRen.Tests;

public class GradesTests
{
    /// <summary>The grades' dates on the screen, top to bottom.</summary>
    static List<DateTime> Dates(Phone phone) =>
        ((GradesParentAndStudentViewModel)Assert.IsType<GradesParentAndStudentView>(phone.Page).BindingContext)
            .GradesList.Select(g => g.EvaluationDate).ToList();

    [Fact]
    public async Task J23_TheStudentsGradesShowNewestFirstTheFilterNarrowsThemAndOneOpensItsDetails()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn("100120001", "Student#1");
        var screen = phone.Tap("GradesViewClicked");
        var dates = Dates(phone);
        Assert.Equal(4, dates.Count); // the current year's: 17/20, 16/20, Α and a remark
        Assert.Equal(dates.OrderByDescending(d => d), dates);
        Assert.Contains("Νεοελληνική Γλώσσα | Διαγώνισμα | 16/20", screen);

        phone.Tap("Grades"); // the filter header
        Assert.IsType<TeacherGradesFilterView>(phone.Page);
        phone.Tap("Lesson");
        phone.Tap("Μαθηματικά"); // the picker's choice
        phone.Tap("Evaluation");
        phone.Tap("Διαγώνισμα");
        screen = phone.Tap("Apply");
        Assert.Single(Dates(phone));
        Assert.DoesNotContain("Νεοελληνική Γλώσσα", screen);

        // The row's own tap (the line after the list's) opens the details.
        phone.Screen.Command($"tap {phone.Screen.Number("Μαθηματικά | Διαγώνισμα") + 1}");
        Assert.IsType<GradesDetailsParentAndStudentView>(phone.Page);
        Assert.Contains("Γεώργιος Παπαδόπουλος", screen = phone.Show());
        Assert.Contains("17 / 20", screen);
    }
}
