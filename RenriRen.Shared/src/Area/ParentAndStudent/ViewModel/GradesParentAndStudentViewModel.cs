/*
 * A view model for a parent-and-student grades page: it loads grades for the logged-in student or
 * a chosen child, and opens either a grade's details page or a filter page. Filter choices arrive
 * as an ApplyParentGradesFilter message that only stores ids and titles. The fetch itself runs
 * when SelectedChildren changes, or on the next OnNavigatedTo if refreshData is set.
 * OnApplyParameters stores a passed student, and OnNavigatedTo uses it to choose the selection.
 * FetchStudentGradesAsync sends the stored ids to IMobileAppService and fills GradesList on the
 * main thread.
 */
using CommunityToolkit.Mvvm.Messaging;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.MessengerParameters;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Nelibur.ObjectMapper;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;
using System.Windows.Input;

namespace RenriRen.Shared.Area.ParentAndStudent.ViewModel;

public class GradesParentAndStudentViewModel : BasePageViewModel
{
    /// <summary>
    /// Filter ids from the last filter message; zero is sent as is, except the academic period,
    /// which FetchStudentGradesAsync replaces with the user's current period.
    /// </summary>
    int selectedAcademicPeriodId;
    int selectedGradePeriodId;
    int selectedLessonId;
    int selectedEvaluationId;
    /// <summary>
    /// Set by a filter message and by a failed fetch, and cleared at the start of every fetch;
    /// OnNavigatedTo fetches only while it is true.
    /// </summary>
    bool refreshData;
    bool IsStudent;
    private readonly IMobileAppService MobileAppService;
    public ICommand ShowFilterViewCommand { get; private set; }
    public ICommand GoToDetailsOfParentGradeCommand { get; private set; }
    /// <summary>
    /// The student passed in through navigation parameters, or built from a student login in
    /// OnNavigatedTo; reset on each OnApplyParameters call.
    /// </summary>
    ParentStudentModel parameterStudent;

    #region Binding Properties

    public ObservableRangeCollection<ParentStudentModel> Children
    {
        get { return _Children; }
        set { SetProperty(ref _Children, value); }
    }
    private ObservableRangeCollection<ParentStudentModel> _Children;

    public ParentStudentModel SelectedChildren
    {
        get => _SelectedChildren;
        set
        {
            // The local function starts a fetch without awaiting it, so the setter returns before
            // any grades arrive.
            SetProperty(ref _SelectedChildren, value, onChanged: onSelectedChildChanged);

            void onSelectedChildChanged(ParentStudentModel o, ParentStudentModel n)
            {
                AsyncRunner.Run(FetchStudentGradesAsync());
            }
        }
    }
    private ParentStudentModel _SelectedChildren;

    public ObservableRangeCollection<StudentGradeModel> GradesList
    {
        get { return _GradesList; }
        set { SetProperty(ref _GradesList, value); }
    }
    private ObservableRangeCollection<StudentGradeModel> _GradesList;

    public string AcademicYear
    {
        get { return _AcademicYear; }
        set { SetProperty(ref _AcademicYear, value); }
    }
    private string _AcademicYear;

    public string Semister
    {
        get { return _Semister; }
        set { SetProperty(ref _Semister, value); }
    }
    private string _Semister;

    public bool StudentSelectionVisible
    {
        get { return _StudentSelectionVisible; }
        set { SetProperty(ref _StudentSelectionVisible, value); }
    }
    private bool _StudentSelectionVisible;
    #endregion

    public GradesParentAndStudentViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        ShowFilterViewCommand = new AsyncCommand(ShowFilterView);        
        MobileAppService = mobileAppService;

        Children = new ObservableRangeCollection<ParentStudentModel>();
        GradesList = new ObservableRangeCollection<StudentGradeModel>();
        AcademicYear = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodName;
        Semister = LocalizeText.GetFromResources("ALL");
        GoToDetailsOfParentGradeCommand = new AsyncCommand<object>(GoToDetailsOfParentGrade);
        // The handler only stores the filter and updates the shown titles; grades reload on the
        // next OnNavigatedTo, through refreshData. An empty grade period title shows the localized
        // "ALL" text.
        WeakReferenceMessenger.Default.Register<ApplyParentGradesFilter>(this, (r, applyParentGradesFilter) =>
        {
            selectedAcademicPeriodId = applyParentGradesFilter.selectedAcademicPeriodId;
            selectedGradePeriodId = applyParentGradesFilter.selectedGradePeriodId;
            selectedLessonId = applyParentGradesFilter.selectedLessonId;
            selectedEvaluationId = applyParentGradesFilter.selectedEvaluationId;
            refreshData = applyParentGradesFilter.refreshData;
            AcademicYear = applyParentGradesFilter.selectedAcademicPeriodTitle;
            if(string.IsNullOrEmpty(applyParentGradesFilter.selectedGradePeriodTitle))
                Semister=(LocalizeText.GetFromResources("ALL"));
            else
                Semister =(applyParentGradesFilter.selectedGradePeriodTitle);
        });
    }
    private async Task GoToDetailsOfParentGrade(object arg)
    {
        if (arg == null)
            return;
        // A non-null argument of any other type throws here on the cast.
        var selectedItem = (StudentGradeModel)arg;
        await NavigationService.NavigateToAsync<GradesDetailsParentAndStudentView>(
                        parameter: new GradesDetailsParameter(selectedItem)
                    ).ConfigureAwait(false);
    }
    /// <summary>
    /// A student login filters on its own StudentId (Value throws if it is null); a parent filters
    /// on the selected child, so SelectedChildren must be set first.
    /// </summary>
    private async Task ShowFilterView()
    {
        int studentId = 0;
        if (ApplicationContext.GetUserType() == UserType.Student)
        {
            studentId = ApplicationContext.LoginInfo.User.StudentId.Value;
        }
        else
        {
            studentId = SelectedChildren.StudentId;
        }

        await NavigationService.NavigateToAsync<TeacherGradesFilterView>(
               parameter: new StudentFilterParameter(studentId, true)
           ).ConfigureAwait(false);
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        // Cleared before anything else, so a student from an earlier navigation does not carry
        // over when the new parameters are null.
        parameterStudent = null;
        base.OnApplyParameters(parameters);
        if (parameters == null)
            return;
        // Parameters of any other type throw on this cast.
        var param = (StudentParameter)parameters;
        parameterStudent = param.ParentStudentModel;
    }

    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();        

        IsStudent = ApplicationContext.GetUserType() == UserType.Student;
        StudentSelectionVisible = !IsStudent;

        // The child list is rebuilt from AppShared.Childrens on the main thread, under a lock on
        // Children; student logins skip it.
        if (AppShared.Childrens != null && !IsStudent)
        {
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                lock (Children)
                {
                    Children.Clear();
                    foreach (var child in AppShared.Childrens)
                    {
                        Children.Add(child);
                    }
                }
                return Task.CompletedTask;
            }).ConfigureAwait(false);
        }
        if (IsStudent)
        {
            // Only StudentId is filled in; a null StudentId converts to 0, which
            // FetchStudentGradesAsync treats as nothing to load.
            parameterStudent = new()
            {
                StudentId = Convert.ToInt32(ApplicationContext.LoginInfo.User.StudentId)
            };
        }
        // With no selection, the passed student wins, else the first child (Children[0] throws if
        // the list is empty). An existing selection changes only for a different id: selected 5
        // and passed 7 switches to 7, and the setter starts a fetch.
        if (SelectedChildren == null)
        {
            if (parameterStudent != null)
            {
                SelectedChildren = parameterStudent;
            }
            else
            {
                SelectedChildren = Children[0];
            }
        }
        else if (parameterStudent != null && SelectedChildren.StudentId != parameterStudent.StudentId)
        {
            SelectedChildren = parameterStudent;
        }

        // Fetches again after a filter or a failed fetch, even when the selection did not change.
        if (refreshData)
        {
            AsyncRunner.Run(FetchStudentGradesAsync());
        }
    }

    async Task FetchStudentGradesAsync()
    {
        // Cleared before the early returns, so a call with no usable student still uses up the
        // flag.
        refreshData = false;
        int studentId = 0;

        // Base conditions
        if (SelectedChildren == null) return;
        studentId = SelectedChildren.StudentId;
        // A zero id, as from a student login without a StudentId, stops the fetch before the
        // service call.
        if (studentId == 0) return;

        // Determine academic period
        if (selectedAcademicPeriodId == 0)
            selectedAcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId;

        // Prepare input
        StudentGradeInput input = new()
        {
            StudentId = studentId,
            AcademicPeriodId = selectedAcademicPeriodId,
            GradePeriodId = selectedGradePeriodId,
            EvaluationId = selectedEvaluationId,
            LessonId = selectedLessonId
        };

        // Call API
        await this.CallWithCallBackAsync(
            func: async () => await MobileAppService.GetStudentGrade(input),
            successCallback: (result) => MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // A late answer for a child no longer selected leaves the list alone.
                if (studentId != SelectedChildren?.StudentId)
                    return Task.CompletedTask;

                // The list is emptied before the null check, so a null or empty result leaves it
                // empty.
                GradesList.Clear();

                if (result == null || result.Items.Count == 0)
                    return Task.CompletedTask;

                // Newest evaluation first. Type 1 is kept only with a non-empty GradeValue, type 3
                // only with non-empty GradeNotes, and type 2 with any non-null GradeValue, so a
                // type 2 grade of "" stays while a type 1 grade of "" is dropped. Any other type
                // id is skipped.
                foreach (var item in result.Items.OrderByDescending(x => x.EvaluationDate))
                {
                    var grade = TinyMapper.Map<StudentGradeModel>(item);

                    if (grade.EvaluationTypeId == 1 && !string.IsNullOrEmpty(grade.GradeValue))
                    {                            
                        GradesList.Add(grade);
                    }
                    else if (grade.EvaluationTypeId == 3 && !string.IsNullOrEmpty(grade.GradeNotes))
                    {                            
                        GradesList.Add(grade);
                    }
                    else if (grade.EvaluationTypeId == 2 && grade.GradeValue != null)
                    {                            
                        GradesList.Add(grade);
                    }
                }

                return Task.CompletedTask;
            }),
            failCallback: (exception) => MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // Unlike the success path, this clears the list whichever child is selected now.
                GradesList.Clear();
                // A failed fetch (on an ended session, say) is tried again on the next visit.
                refreshData = true;
                return Task.CompletedTask;
            })
        );
    }

}
