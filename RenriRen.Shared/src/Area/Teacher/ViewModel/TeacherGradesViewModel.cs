/*
 * Loads a teacher's grades for a chosen academic period, grade period, lesson and evaluation, and
 * shows them newest first. Filter choices arrive as ApplyTeacherGradesFilter messages and are only
 * stored. The list is refreshed each time the page is navigated to, which runs LoadDataAsync. Any
 * unset filter falls back to the user's current academic period, or to zero for the other three,
 * before the request is built. The service result is mapped into TeacherGradeModel items on the
 * main thread, and each item's EvalParameters JSON becomes a list of abbreviations sorted by
 * display order. A one-time saved message is shown afterwards when a shared flag asks for it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.JsonItems;
using RenriRen.Shared.Models.MessengerParameters;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using Nelibur.ObjectMapper;
using Newtonsoft.Json;

namespace RenriRen.Shared.Area.Teacher.ViewModel;
public class TeacherGradesViewModel : BasePageViewModel
{
    /// <summary>
    /// These four filter ids stay null until a filter message or the first load sets them, and once
    /// set they keep their values between visits to the page.
    /// </summary>
    int? selectedAcademicPeriodId;
    int? selectedGradePeriodId;
    int? selectedLessonId;
    int? selectedEvaluationId;
    public ICommand TappedCommand { get; private set; }
    public ICommand ShowFilterViewCommand { get; private set; }
    public ICommand InsertNewGradesCommand { get; private set; }
    private readonly IMobileAppService MobileAppService;
    ObservableRangeCollection<TeacherGradeModel> _Grades;

    public ObservableRangeCollection<TeacherGradeModel> Grades
    {
        get { return _Grades; }
        set { SetProperty(ref _Grades, value); }
    }
    public TeacherGradesViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        TappedCommand = new AsyncCommand<object>(Tapped);
        MobileAppService = mobileAppService;
        Grades = new ObservableRangeCollection<TeacherGradeModel>();
        ShowFilterViewCommand = new AsyncCommand(ShowFilterView);
        InsertNewGradesCommand = new AsyncCommand(InsertNewGrades);
        // The handler only records the ids and does not reload, so a new filter takes effect on
        // the next OnNavigatedTo.
        WeakReferenceMessenger.Default.Register<ApplyTeacherGradesFilter>(this, (r, applyTeacherGradesFilter) =>
        {
            selectedAcademicPeriodId = applyTeacherGradesFilter.selectedAcademicPeriodId;
            selectedGradePeriodId = applyTeacherGradesFilter.selectedGradePeriodId;
            selectedLessonId = applyTeacherGradesFilter.selectedLessonId;
            selectedEvaluationId = applyTeacherGradesFilter.selectedEvaluationId;
        });
    }
    private async Task Tapped(object grade)
    {
        if (grade != null)
        {
            // The command parameter is cast without a type check, so a non-null value that is not
            // a TeacherGradeModel throws here.
            TeacherGradeModel teacherGrade = (TeacherGradeModel)grade;
            await NavigationService.NavigateToAsync<TeacherGradesDetailsView>(new TeacherGradeParamater(teacherGrade)).ConfigureAwait(false);
        }
    }
    private async Task ShowFilterView()
    {
        await NavigationService.NavigateToAsync<TeacherGradesFilterView>().ConfigureAwait(false);
    }
    private async Task InsertNewGrades()
    {
        await NavigationService.NavigateToAsync<TeacherGradesChooseAcademicPeriodView>().ConfigureAwait(false);
    }
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // AsyncRunner.Run starts the load without OnNavigatedTo waiting for it to finish.
        AsyncRunner.Run(LoadDataAsync());
    }
    public async Task LoadDataAsync()
    {
        await SetBusyAsync(async () =>
        {
            // Example: with no filter applied yet, the request uses the user's current academic
            // period and 0 for grade period, lesson and evaluation.
            if (!selectedAcademicPeriodId.HasValue)
            {
                selectedAcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId;
            }
            if (!selectedGradePeriodId.HasValue)
            {
                selectedGradePeriodId = 0;
            }
            if (!selectedLessonId.HasValue)
            {
                selectedLessonId = 0;
            }
            if (!selectedEvaluationId.HasValue)
            {
                selectedEvaluationId = 0;
            }
            TeacherGradeInput teacherGradeInput = new TeacherGradeInput()
            {
                TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                AcademicPeriodId = selectedAcademicPeriodId.Value,
                GradePeriodId = selectedGradePeriodId.Value,
                EvaluationId = selectedEvaluationId.Value,
                LessonId = selectedLessonId.Value
            };
            // The fetch runs first, and the callback takes its result and moves the list update
            // onto the main thread, since Grades raises change notifications.
            await this.CallWithCallBackAsync(async () =>
            {
                return await MobileAppService.GetTeacherGrades(teacherGradeInput);
            }, (result) => MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // The list is emptied first, so a filter with no grades shows none rather than
                // what the previous load found.
                Grades.Clear();
                // A null result or an empty Items list leaves Grades empty after the Clear above.
                if (result == null)
                {
                    return Task.CompletedTask;
                }
                if (result.Items.Count == 0)
                {
                    return Task.CompletedTask;
                }
                List<TeacherGradeModel> grades = new List<TeacherGradeModel>();
                foreach (var evaluation in result.Items)
                {
                    var grade = TinyMapper.Map<TeacherGradeModel>(evaluation);
                    grades.Add(grade);
                }
                // OrderByDescending is stable, so grades with equal EvaluationDate keep the
                // service's order; dates 3, 1, 2 come out as 3, 2, 1.
                var newestFirst = grades.OrderByDescending(x => x.EvaluationDate).ToList();

                foreach (var grade in newestFirst)
                {
                    // The grade is added before its GradeList is filled, but it is the same
                    // object, so the item already in Grades receives the list too.
                    Grades.Add(grade);
                    if (!string.IsNullOrEmpty(grade.EvalParameters))
                    {
                        grade.GradeList = new List<string>();
                        // EvalParameters is read as a JSON array of evaluation parameters; only
                        // each parameter's Abbreviation is kept, in ascending DisplayOrder.
                        var evaluationParameters = JsonConvert.DeserializeObject<ObservableCollection<TeacherGradesEvaluationParameters>>(grade.EvalParameters);
                        var orderedParameters = evaluationParameters.OrderBy(x => x.DisplayOrder).ToList();
                        foreach (var item in orderedParameters)
                        {
                            grade.GradeList.Add(item.Abbreviation);
                        }

                    }
                }
                return Task.CompletedTask;
            }));
        });
        // The flag is checked after the load completes and cleared before the alert, so one
        // setting of the flag produces at most one success message.
        if (AppShared.ShowSuccessMessageOnSaved)
        {
            AppShared.ShowSuccessMessageOnSaved = false;
            await ShowAlertAsync((LocalizeText.GetLocalize("AppName")), LocalizeText.GetLocalize("GradesHaveBeenSavedSuccessfully"), LocalizeText.GetLocalize("Ok")).ConfigureAwait(false);
        }
    }
}
