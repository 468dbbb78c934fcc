/*
 * Builds the absence filter page for one student: it takes the student id from navigation
 * parameters and loads filter options from the mobile app service each time the page appears. It
 * then fills the academic period, lesson and absence type pickers. Choosing a period rebuilds the
 * lesson and absence type lists from the loaded data for that period, each starting with an "ALL"
 * entry of id 0. Applying sends the chosen ids through the weak reference messenger and navigates
 * back. Clearing resets the pickers to the first period and to the id 0 entries.
 */
namespace RenriRen.Shared.Area.ParentAndStudent.ViewModel;

public class AbsencesFilterViewModel : BasePageViewModel
{
    /// <summary>
    /// Student id from the last navigation parameters. The next call compares against it to detect
    /// a change of student, and it is sent with the applied filter.
    /// </summary>
    private int ParameterStudentId;

    private readonly IMobileAppService MobileAppService;
    public ICommand ApplyCommand { get; private set; }
    public ICommand ClearFiltersCommand { get; private set; }
    /// <summary>
    /// Per-period results of the last non-empty load. GetOtherFilters reads lessons and absence
    /// types from the entry whose period id matches the selected period.
    /// </summary>
    private List<StudentAbsenceFiltersDto> StudentAbsenceFiltersModels;

    private ObservableRangeCollection<AcademicPeriodFilterModel> academicPeriod;
    public ObservableRangeCollection<AcademicPeriodFilterModel> AcademicPeriod { get => academicPeriod; set => SetProperty(ref academicPeriod, value); }

    private AcademicPeriodFilterModel _SelectedAcademicPeriod;
    public AcademicPeriodFilterModel SelectedAcademicPeriod
    {
        get => _SelectedAcademicPeriod;
        // Setting a period runs GetOtherFilters, so the lesson and absence type lists follow the
        // chosen period. A null value leaves them as they are.
        set => SetProperty(ref _SelectedAcademicPeriod, value, onChanged: (o, n) => { GetOtherFilters(); });
    }


    private ObservableRangeCollection<LessonFilterModel> _Lessons;
    public ObservableRangeCollection<LessonFilterModel> Lessons
    {
        get => _Lessons;
        set => SetProperty(ref _Lessons, value);
    }

    private LessonFilterModel _SelectedLesson;
    public LessonFilterModel SelectedLesson
    {
        get => _SelectedLesson;
        set => SetProperty(ref _SelectedLesson, value);
    }

    private ObservableRangeCollection<AbsencesTypeFilterModel> _AbsencesTypes;
    public ObservableRangeCollection<AbsencesTypeFilterModel> AbsencesTypes
    {
        get => _AbsencesTypes;
        set => SetProperty(ref _AbsencesTypes, value);
    }

    private AbsencesTypeFilterModel _SelectedAbsencesTypes;
    public AbsencesTypeFilterModel SelectedAbsencesTypes
    {
        get => _SelectedAbsencesTypes;
        set => SetProperty(ref _SelectedAbsencesTypes, value);
    }


    public AbsencesFilterViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        MobileAppService = mobileAppService;
        AcademicPeriod = new ObservableRangeCollection<AcademicPeriodFilterModel>();
        Lessons = new ObservableRangeCollection<LessonFilterModel>();
        AbsencesTypes = new ObservableRangeCollection<AbsencesTypeFilterModel>();


        ApplyCommand = new AsyncCommand(ApplyFilters);
        // ClearFilters finishes at once and returns a completed task so it fits AsyncCommand.
        ClearFiltersCommand = new AsyncCommand(ClearFilters);
    }


    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);
        if (parameters is null)
            return;
        // The cast requires the page to be opened with a StudentFilterParameter; any other
        // parameter type throws an InvalidCastException here.
        Shared.Models.StudentFilterParameter studentFilterParameter =
            (Shared.Models.StudentFilterParameter)parameters;
        if (studentFilterParameter.StudentId != ParameterStudentId)
        {
            // Another child (a parent switched): the next load preselects the period again and so
            // rebuilds the lessons and absence types for this child.
            SelectedAcademicPeriod = null;
        }
        ParameterStudentId = studentFilterParameter.StudentId;
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // The load is started without waiting, so the page appears before the service answers.
        AsyncRunner.Run(FetchDataAsync());
    }

    public async Task FetchDataAsync()
    {
        StudentAbsenceFiltersInput studentAbsenceFiltersInput = new StudentAbsenceFiltersInput()
        {
            StudentId = ParameterStudentId
        };
        await CallWithCallBackAsync(async () =>
        {
            return await MobileAppService.GetStudentAbsenceFilters(studentAbsenceFiltersInput);

        },
        async result =>
        {
            // A null or empty result keeps the current lists and StudentAbsenceFiltersModels
            // unchanged.
            if (result is not null && result.Items.Count > 0)
            {
                StudentAbsenceFiltersModels = result.Items.ToList();
                await RDC.Maui.Common.MainThreadHelper.ExecuteOnMainThread(() =>
                {
                    foreach (StudentAbsenceFiltersDto studentAbsenceFiltersModel in StudentAbsenceFiltersModels)
                    {
                        // Periods are merged by id rather than replaced. An existing period only
                        // gets its name updated, so the instance held as SelectedAcademicPeriod
                        // survives a reload. Periods no longer returned stay in the list.
                        var academicPeriodModel = AcademicPeriod.FirstOrDefault(x => x.Id == studentAbsenceFiltersModel.AcademicPeriod.Value);
                        if (academicPeriodModel is not null)
                        {
                            academicPeriodModel.Name = studentAbsenceFiltersModel.AcademicPeriod.Key;
                        }
                        else
                        {
                            AcademicPeriod.Add(new Shared.Models.Grades.AcademicPeriodFilterModel()
                            {
                                Id = studentAbsenceFiltersModel.AcademicPeriod.Value,
                                Name = studentAbsenceFiltersModel.AcademicPeriod.Key,
                            });
                        }
                    }
                    // A period is preselected only when none is chosen, such as on the first visit
                    // or after a change of student. It matches the user's current academic period
                    // id and stays null if no loaded period has that id.
                    if (SelectedAcademicPeriod is null)
                    {
                        SelectedAcademicPeriod = AcademicPeriod.FirstOrDefault(x => x.Id == ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId);
                    }
                    return Task.CompletedTask;
                }).ConfigureAwait(false);
            }
        });
    }


    public void GetOtherFilters()
    {
        if (SelectedAcademicPeriod is null)
        {
            return;
        }

        // Both lists are rebuilt from scratch with "ALL" first. For example, lessons {Math: 5,
        // Art: 7} give ALL(0), Math(5), Art(7).
        Lessons.Clear();
        AbsencesTypes.Clear();
        Lessons.Add(new LessonFilterModel() { Id = 0, Name = LocalizeText.GetLocalize("ALL") });
        AbsencesTypes.Add(new AbsencesTypeFilterModel() { Id = 0, Name = LocalizeText.GetLocalize("ALL") });

        var currentPeriodDetails = StudentAbsenceFiltersModels.FirstOrDefault(f => f.AcademicPeriod.Value == SelectedAcademicPeriod.Id);

        foreach (KeyValuePair<string, int> lesson in currentPeriodDetails.Lessons)
        {
            Lessons.Add(new LessonFilterModel() { Id = lesson.Value, Name = lesson.Key });
        }

        foreach (KeyValuePair<string, int> absenceTypeKVP in currentPeriodDetails.AbsenceTypes)
        {
            AbsencesTypes.Add(new AbsencesTypeFilterModel() { Id = absenceTypeKVP.Value, Name = absenceTypeKVP.Key });
        }


        // An existing lesson or type selection is kept across period changes; only a null one is
        // set to the id 0 entry.
        if (SelectedLesson is null)
        {
            SelectedLesson = Lessons.FirstOrDefault(f => f.Id == 0);
        }
        if (SelectedAbsencesTypes is null)
        {
            SelectedAbsencesTypes = AbsencesTypes.FirstOrDefault(f => f.Id == 0);
        }
    }

    private Task ClearFilters()
    {
        // This takes the first period in load order, which need not be the user's current period
        // that loading preselects.
        SelectedAcademicPeriod = AcademicPeriod.FirstOrDefault();
        SelectedLesson = Lessons.FirstOrDefault(f => f.Id == 0);
        SelectedAbsencesTypes = AbsencesTypes.FirstOrDefault(f => f.Id == 0);

        return Task.CompletedTask;
    }


    public async Task ApplyFilters()
    {
        // A lesson or type id of 0 stands for the "ALL" entry. refreshData is set so the receiver
        // reloads with these values.
        RenriRen.Shared.Models.MessengerParameters.ApplyAbsencesFilter arg =
            new Shared.Models.MessengerParameters.ApplyAbsencesFilter
            {
                selectedAcademicPeriodId = SelectedAcademicPeriod.Id,
                selectedAcademicPeriodTitle = SelectedAcademicPeriod.Name,
                selectedLessonId = SelectedLesson.Id,
                selectedAbsencesTypeId = SelectedAbsencesTypes.Id,
                studentId = ParameterStudentId,
                refreshData = true,
            };
        // The message is sent before navigating back, so the receiving page already has the filter
        // when it shows again.
        WeakReferenceMessenger.Default.Send(arg);
        await NavigationService.NavigateBackAsync().ConfigureAwait(false);
    }
}
