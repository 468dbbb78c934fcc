/*
 * Shows one student's grades and absence totals for a course lesson on a teacher page.
 * OnApplyParameters takes the student and the lesson from a StudentDataParameter. OnNavigatedTo
 * then runs LoadDataAsync, which copies the period, course and lesson names, sums absence hours
 * into two rounded totals and fills SelectedStudentGrades with the grades worth showing.
 * OpenTextCommand puts the notes of a tapped grade into Notes.
 */
using MvvmHelpers;
using RenriRen.Shared.Dtos;
using static RenriRen.Shared.Dtos.TeacherCoursesDto;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.Interfaces;
using System.Windows.Input;

namespace RenriRen.Shared.Area.Teacher.ViewModel;

public class GroupSelectedStudentGradesViewModel : BasePageViewModel
{

    public ICommand OpenTextCommand { get; private set; }

    /// <summary>
    /// Total hours of absences whose type matches the first literal in LoadDataAsync, rounded
    /// there. It is 0 when the student or the absence list is null.
    /// </summary>
    private decimal _JustifiedAbsences;
    public decimal JustifiedAbsences
    {
        get => _JustifiedAbsences;
        set => SetProperty(ref _JustifiedAbsences, value);
    }

    private decimal _UnjustifiedAbsences;
    public decimal UnjustifiedAbsences
    {
        get => _UnjustifiedAbsences;
        set => SetProperty(ref _UnjustifiedAbsences, value);
    }

    private StudentSimpleModel _SelectedStudent;
    public StudentSimpleModel SelectedStudent
    {
        get => _SelectedStudent;
        set => SetProperty(ref _SelectedStudent, value);
    }

    private CourseLesson _SelectedGroupLesson;
    public CourseLesson SelectedGroupLesson
    {
        get => _SelectedGroupLesson;
        set => SetProperty(ref _SelectedGroupLesson, value);
    }

    private string _CourseName;
    public string CourseName
    {
        get => _CourseName;
        set => SetProperty(ref _CourseName, value);
    }

    private string _LessonName;
    public string LessonName
    {
        get => _LessonName;
        set => SetProperty(ref _LessonName, value);
    }

    private string _AcademicPeriod;
    public string AcademicPeriod
    {
        get => _AcademicPeriod;
        set => SetProperty(ref _AcademicPeriod, value);
    }

    private string _Notes;
    public string Notes
    {
        get => _Notes;
        set => SetProperty(ref _Notes, value);
    }

    /// <summary>
    /// One instance is kept for the view's binding, and LoadDataAsync swaps its contents with
    /// ReplaceRange instead of assigning a new collection.
    /// </summary>
    public ObservableRangeCollection<SelectedStudentGradeModel> SelectedStudentGrades { get; } = new ObservableRangeCollection<SelectedStudentGradeModel>();

    public GroupSelectedStudentGradesViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
        OpenTextCommand = new MvvmHelpers.Commands.AsyncCommand<SelectedStudentGradeModel>(OpenText);
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);

        if (parameters is null)
        {
            return;
        }

        // The cast throws InvalidCastException for any other parameter type. A null parameter
        // returns earlier and keeps the previous student and lesson.
        var parameter = (StudentDataParameter)parameters;
        SelectedStudent = parameter.Student;
        SelectedGroupLesson = parameter.CourseLesson;
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();

        // LoadDataAsync is not async and does all its work during this call, so the page data is
        // set before AsyncRunner.Run receives an already completed task.
        AsyncRunner.Run(LoadDataAsync());
    }

    public Task LoadDataAsync()
    {
        AcademicPeriod = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodName;
        // SelectedGroupLesson is read without a null check, so a lesson must have come in through
        // OnApplyParameters before this runs.
        CourseName = SelectedGroupLesson.CourseName;
        LessonName = SelectedGroupLesson.LessonName;
        // A sum over no matching rows gives 0, which still has a value. Only a null student or a
        // null absence list yields null and takes the 0 fallback below.
        decimal? justifiedAbsencesHours = SelectedStudent?.Absences?.Where(x => x.AbsenceType == "ΔΙΚΑΙΟΛΟΓΗΜΕΝΗ").Sum(x => x.AbsenceHours);
        // One decimal is kept only when there is a fraction. For 2.333 hours the remainder is
        // 0.333, so it rounds to 2.3, while 5 hours has remainder 0 and shows as 5. Math.Round on
        // decimal rounds midpoints to even, so 3.25 becomes 3.2.
        JustifiedAbsences = justifiedAbsencesHours.HasValue ? Math.Round(justifiedAbsencesHours.Value, (justifiedAbsencesHours.Value % 1) > 0 ? 1 : 0) : 0;
        decimal? unjustifiedAbsencesHours = SelectedStudent?.Absences?.Where(x => x.AbsenceType == "ΑΔΙΚΑΙΟΛΟΓΗΤΗ").Sum(x => x.AbsenceHours);
        UnjustifiedAbsences = unjustifiedAbsencesHours.HasValue ? Math.Round(unjustifiedAbsencesHours.Value, (unjustifiedAbsencesHours.Value % 1) > 0 ? 1 : 0) : 0;
        // Types 1 and 2 are kept only with a grade value and type 3 only with a remark; every
        // other type is dropped. A null student or grade list leaves the list empty.
        SelectedStudentGrades.ReplaceRange(SelectedStudent?
                                              .Grades?
                                              .Where(grade => ((grade.EvalTypeId == 1 || grade.EvalTypeId == 2) && (!string.IsNullOrEmpty(grade.GradeValue)))
                                                              || (grade.EvalTypeId == 3 && (!string.IsNullOrEmpty(grade.Notes)))
                                              ).Select(grade => new SelectedStudentGradeModel()
                                              {
                                                  GradePeriod = grade.GradePeriod,
                                                  GradeDate = grade.GradeDate,
                                                  EvaluationDate = grade.EvaluationDate,
                                                  GradeValue = grade.GradeValue,
                                                  MaxEvaluation = grade.MaxEvaluation,
                                                  Evaluation = grade.Evaluation,
                                                  EvalTypeId = grade.EvalTypeId,
                                                  Notes = grade.Notes
                                              }) ?? []);
        return Task.CompletedTask;
    }

    private Task OpenText(SelectedStudentGradeModel selectedStudentGradeModel)
    {
        // Only the notes are copied and the tapped row itself is not stored, so tapping another
        // grade overwrites Notes.
        Notes = selectedStudentGradeModel.Notes;
        return Task.CompletedTask;
    }
}
