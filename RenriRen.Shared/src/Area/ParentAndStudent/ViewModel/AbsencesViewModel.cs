/*
 * Shows a student's absences and their justified and unjustified hour totals, letting a parent
 * switch between their children. Navigation parameters or the logged-in student decide the
 * selected child, and any change of that selection starts a fetch. The filter page sends its
 * choices back through a messenger message. The handler only stores them, and they are used on the
 * next fetch. Results are applied on the main thread and dropped if the selection changed while
 * the request was running.
 */
namespace RenriRen.Shared.Area.ParentAndStudent.ViewModel;

public class AbsencesViewModel : BasePageViewModel
{
    #region Filter Parameters
    /// <summary>
    /// Zero means no period has been chosen yet; the first fetch then fills in the user's current
    /// period, and that value is kept for later fetches.
    /// </summary>
    private int selectedAcademicPeriodId = 0;
    private int selectedLessonId = 0;
    private int selectedAbsenceTypeId = 0;
    /// <summary>
    /// Set by the filter message; when true, OnNavigatedTo fetches again after the selection is
    /// restored.
    /// </summary>
    private bool refreshData = false;
    /// <summary>
    /// Child to select on the next OnNavigatedTo, taken from navigation parameters, the filter
    /// message, or the logged-in student.
    /// </summary>
    private ParentStudentModel? parameterStudent;
    private bool IsStudent = false;
    #endregion

    #region Dependency Services
    private readonly IMobileAppService MobileAppService;
    #endregion

    #region Commands
    public ICommand ShowFilterViewCommand { get; set; }
    #endregion

    #region Properties   
    private ObservableRangeCollection<ParentStudentModel> _Children;
    public ObservableRangeCollection<ParentStudentModel> Children
    {
        get => _Children;
        set
        {
            SetProperty(ref _Children, value);
        }
    }

    private ParentStudentModel _SelectedChildren;
    public ParentStudentModel SelectedChildren
    {
        get => _SelectedChildren;
        set
        {
            // Changing the selected child reloads the list; the fetch is started without being
            // awaited.
            SetProperty(ref _SelectedChildren, value, onChanged: (oldValue, newValue) =>
            {
                AsyncRunner.Run(FetchDataAsync());
            });
        }
    }


    private bool _StudentSelectionVisible;
    public bool StudentSelectionVisible
    {
        get => _StudentSelectionVisible;
        set
        {
            SetProperty(ref _StudentSelectionVisible, value);
        }
    }

    private string _AcademicPeriod;
    public string AcademicPeriod
    {
        get => _AcademicPeriod;
        set
        {
            SetProperty(ref _AcademicPeriod, value);
        }
    }

    private decimal? _JustifiedAbsences;
    public decimal? JustifiedAbsences
    {
        get => _JustifiedAbsences;
        set
        {
            SetProperty(ref _JustifiedAbsences, value);
        }
    }

    private decimal? _UnjustifiedAbsences;
    public decimal? UnjustifiedAbsences
    {
        get => _UnjustifiedAbsences;
        set
        {
            SetProperty(ref _UnjustifiedAbsences, value);
        }
    }


    private ObservableRangeCollection<StudentAbsenceModel> _AbsencesList;
    public ObservableRangeCollection<StudentAbsenceModel> AbsencesList
    {
        get => _AbsencesList;
        set
        {
            SetProperty(ref _AbsencesList, value);
        }
    }

    #endregion
    public AbsencesViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        AbsencesList = new ObservableRangeCollection<StudentAbsenceModel>();
        Children = new ObservableRangeCollection<ParentStudentModel>();

        MobileAppService = mobileAppService;

        ShowFilterViewCommand = new AsyncCommand(ShowFilterView);

        AcademicPeriod = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodName;
        // registers to Filter page Apply command
        WeakReferenceMessenger.Default.Register<ApplyAbsencesFilter>(this, (r, applyAbsencesFilter) =>
        {
            // The filter page's choices are only stored here; they take effect on the next fetch,
            // which OnNavigatedTo triggers when refreshData is set.
            selectedAcademicPeriodId = applyAbsencesFilter.selectedAcademicPeriodId;
            selectedLessonId = applyAbsencesFilter.selectedLessonId;
            selectedAbsenceTypeId = applyAbsencesFilter.selectedAbsencesTypeId;
            refreshData = applyAbsencesFilter.refreshData;
            AcademicPeriod = applyAbsencesFilter.selectedAcademicPeriodTitle;
            if (Children is not null)
            {
                // Matches the filtered student against the loaded children; with no match the
                // value becomes null and OnNavigatedTo falls back to the first child.
                parameterStudent = Children.FirstOrDefault(f => f.StudentId == applyAbsencesFilter.studentId);
            }
        });
    }

    private async Task ShowFilterView()
    {
        // Passes the current child's id so the filter page opens for the same student.
        await NavigationService.NavigateToAsync<AbsencesFilterView>(new StudentFilterParameter(SelectedChildren.StudentId, false)).ConfigureAwait(false);
    }

    public override void OnApplyParameters(IParameters? parameters)
    {
        // Cleared first so a navigation without parameters does not reuse a student from an
        // earlier visit.
        parameterStudent = null;
        base.OnApplyParameters(parameters);

        if (parameters == null)
        {
            return;
        }

        // Any parameter object other than a StudentParameter throws an InvalidCastException here.
        var param = (StudentParameter)parameters;
        parameterStudent = param.ParentStudentModel;
    }

    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();

        // Students see only their own data, so the child picker is shown only to other user types.
        IsStudent = ApplicationContext.GetUserType() == UserType.Student;
        StudentSelectionVisible = !IsStudent;

        if (AppShared.Childrens != null && !IsStudent)
        {
            // The bound collection is cleared and refilled on the main thread, under a lock on the
            // collection itself.
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                lock (Children)
                {
                    Children.Clear();
                    foreach (var item in AppShared.Childrens)
                    {
                        Children.Add(item);
                    }
                }

                return Task.CompletedTask;
            }).ConfigureAwait(false);
        }

        if (IsStudent)
        {
            // A student has no children list, so a model carrying only the login's student id is
            // built to drive the fetch.
            parameterStudent = new ParentStudentModel() { StudentId = Convert.ToInt32(ApplicationContext.LoginInfo.User.StudentId) };
        }

        if (parameterStudent != null)
        {
            SelectedChildren = parameterStudent;
        }
        else
        {
            // With no requested student, the first child in the list is selected.
            SelectedChildren = Children[0];
        }

        if (refreshData)
        {
            AsyncRunner.Run(FetchDataAsync());
        }
    }

    public async Task FetchDataAsync()
    {
        if (SelectedChildren == null)
        {
            return;
        }

        // A zero id is treated as no student, and no request is sent.
        if (SelectedChildren.StudentId == 0)
        {
            return;
        }

        // Until a period is chosen in the filter, the request uses the user's current academic period.
        if (selectedAcademicPeriodId == 0)
        {
            selectedAcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId;
        }
        var input = new StudentAbsenceInput
        {
            StudentId = SelectedChildren.StudentId,
            AcademicPeriodId = selectedAcademicPeriodId,
            LessonId = selectedLessonId,
            AbsenceTypeId = selectedAbsenceTypeId
        };

        // The service call runs through CallWithCallBackAsync, and the result is handed to a
        // main-thread callback that updates the bound properties.
        await CallWithCallBackAsync(async () => await MobileAppService.GetStudentAbsence(input)
          , result => MainThreadHelper.ExecuteOnMainThread(() =>
          {
              // A late answer for a child no longer selected leaves the list alone.
              if (input.StudentId != SelectedChildren?.StudentId)
                  return Task.CompletedTask;

              int fractionsCount = 1;
              // The list is cleared before the null and empty checks, so those cases show an empty
              // list with zero totals.
              AbsencesList.Clear();

              if (result == null)
              {
                  JustifiedAbsences = decimal.Zero;
                  UnjustifiedAbsences = decimal.Zero;
                  return Task.CompletedTask;
              }

              if (result.Items.Count == 0)
              {
                  JustifiedAbsences = decimal.Zero;
                  UnjustifiedAbsences = decimal.Zero;
                  return Task.CompletedTask;
              }

              // Newest absences come first; entries with no absence type are left out of the list
              // and of both totals.
              foreach (var absence in result.Items.OrderByDescending(x => x.AbsenseDate))
              {
                  var item = TinyMapper.Map<StudentAbsenceModel>(absence);
                  if (item.AbsenceType != null)
                  {
                      item.AbsenceTypeFirstLetter = item.AbsenceType.Substring(0, 1);

                      // The color depends only on the type's first letter, so every type starting
                      // with that letter gets the first color and all others get the second.
                      if (item.AbsenceTypeFirstLetter == "Δ")
                      {
                          item.AbsenceTypeColor = Color.FromArgb("#A2D22C");
                      }
                      else
                      {
                          item.AbsenceTypeColor = Color.FromArgb("#F57D7D");
                      }

                      AbsencesList.Add(item);
                  }
              }

              // Sums the hours of entries whose type equals this label; if none match, the sum is
              // zero.
              var sumJustifiedAbsences = AbsencesList.Where(x => x.AbsenceType == "ΔΙΚΑΙΟΛΟΓΗΜΕΝΗ").Select(x => x.AbsenceHours).Sum();

              // With fractionsCount at 1, the remainder is the fractional part: 3.5 hours shows as
              // 3.5 and 4.0 shows as 4.
              if (sumJustifiedAbsences % fractionsCount > 0)
              {
                  JustifiedAbsences = Math.Round(sumJustifiedAbsences.Value, 1);
              }
              else
              {
                  JustifiedAbsences = Math.Round(sumJustifiedAbsences.Value);
              }

              var sumUnjustifiedAbsences = AbsencesList.Where(x => x.AbsenceType == "ΑΔΙΚΑΙΟΛΟΓΗΤΗ").Select(x => x.AbsenceHours).Sum();

              if (sumUnjustifiedAbsences % fractionsCount > 0)
              {
                  UnjustifiedAbsences = Math.Round(sumUnjustifiedAbsences.Value, 1);
              }
              else
              {
                  UnjustifiedAbsences = Math.Round(sumUnjustifiedAbsences.Value);
              }

              return Task.CompletedTask;
          })).ConfigureAwait(false);
    }
}
