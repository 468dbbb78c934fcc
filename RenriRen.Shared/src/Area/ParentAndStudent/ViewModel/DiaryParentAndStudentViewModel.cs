/*
 * Shows one student's lessons for a chosen day, either a parent's selected child or the logged-in
 * student. OnApplyParameters stores an incoming student or date, and OnNavigatedTo then sets the
 * user type, the child list, the date and the selected child. The setters of SelectedChildren and
 * Date start FetchDataAsync, which refills ClassInfo on the main thread. The commands open a
 * calendar popup, which asks MonthChanged for the days that have diary entries, and also the day's
 * notes and photos, lesson PDF and video popups, and a live-lesson link.
 */
using ABPConnector;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Database;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Databases;
using RenriRen.Shared.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using RenriRen.Shared.Dtos;
using Nelibur.ObjectMapper;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.Courses.View;
using RDC.Maui.Common;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Controls;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.ParentAndStudent.ViewModel;

public class DiaryParentAndStudentViewModel : BasePageViewModel
{
    /// <summary>
    /// Student passed in through a StudentParameter. It is cleared on every OnApplyParameters, and
    /// OnNavigatedTo prefers it over the first child in the list.
    /// </summary>
    ParentStudentModel parameterStudent;
    bool IsStudent;
    private readonly IMobileAppService MobileAppService;
    private readonly INotesDatabaseServices NotesDatabaseServices;
    private readonly IAbsencesTakenDatabaseService AbsencesTakenDatabaseService;

    private ObservableRangeCollection<ParentStudentModel> _Children;
    private ParentStudentModel _SelectedChildren;
    private DateTime date;
    private ObservableRangeCollection<DiaryModel> _classInfo;
    private string _MonthAndYear;
    private string _DayDescription;

    private bool _StudentSelectionVisible;
    private bool _ShowStudentButtons;

    public ICommand OpenDiaryCommand { get; private set; }
    public ICommand OpenPdfCommand { get; private set; }
    public ICommand OpenVideoCommand { get; private set; }
    public ICommand OpenGuidesForStudentsCommand { get; private set; }
    public ICommand GotoLiveCommand { get; private set; }
    public ICommand OpenDayNotesCommand { get; private set; }
    public ICommand OpenDayPhotosCommand { get; private set; }

    public ObservableRangeCollection<ParentStudentModel> Children
    {
        get => _Children;
        set => SetProperty(ref _Children, value);
    }
    public ParentStudentModel SelectedChildren
    {
        get => _SelectedChildren;
        // Every change of child, null included, starts a fetch that is not awaited. FetchDataAsync
        // returns at once when no child with a non-zero StudentId is selected.
        set => SetProperty(ref _SelectedChildren, value, onChanged: (oldValue, newValue) => { AsyncRunner.Run(FetchDataAsync()); });
    }
    public DateTime Date
    {
        get => date;
        set => SetProperty(ref date, value, onChanged: (oldValue, newValue) =>
        {
            string currentLanguage = "";
            // Only the language name "el" gives Greek month and weekday names. Any other language
            // formats the labels with en-GB.
            if (ApplicationContext.Configuration.Localization.CurrentLanguage.Name == "el")
            {
                currentLanguage = "el-GR";
            }
            else
            {
                currentLanguage = "en-GB";
            }
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(currentLanguage);
            MonthAndYear = date.ToString("MMMM yyyy", culture);
            DayDescription = date.ToString("dddd", culture);
            // The labels are always refreshed, but the fetch is skipped while RunDateChangeAction
            // is false. That happens only while OnApplyParameters applies a DiaryParameter date.
            if (RunDateChangeAction)
            {
                AsyncRunner.Run(FetchDataAsync());
            }

        });
    }
    public ObservableRangeCollection<DiaryModel> ClassInfo
    {
        get => _classInfo;
        set => SetProperty(ref _classInfo, value);
    }
    public string MonthAndYear
    {
        get => _MonthAndYear;
        set => SetProperty(ref _MonthAndYear, value);
    }
    public string DayDescription
    {
        get => _DayDescription;
        set => SetProperty(ref _DayDescription, value);
    }
    public bool StudentSelectionVisible
    {
        get => _StudentSelectionVisible;
        set => SetProperty(ref _StudentSelectionVisible, value);
    }
    public bool ShowStudentButtons
    {
        get => _ShowStudentButtons;
        set => SetProperty(ref _ShowStudentButtons, value);
    }


    private bool RunDateChangeAction = true;

    public DiaryParentAndStudentViewModel(IDependencyObj dependencyObj,
        IMobileAppService mobileAppService,
        INotesDatabaseServices notesDatabaseServices,
        IAbsencesTakenDatabaseService  absencesTakenDatabaseService) : base(dependencyObj)
    {
        MobileAppService = mobileAppService;
        NotesDatabaseServices = notesDatabaseServices;
        AbsencesTakenDatabaseService = absencesTakenDatabaseService;

        // Both collections are created once and later cleared and refilled in place, so bound
        // views keep the same instance.
        Children = new ObservableRangeCollection<ParentStudentModel>();
        ClassInfo = new ObservableRangeCollection<DiaryModel>();

        OpenDiaryCommand = new AsyncCommand(OpenDiary);
        OpenPdfCommand = new AsyncCommand<object>(OpenPdfAsync);
        OpenVideoCommand = new AsyncCommand<object>(OpenVideoAsync);
        OpenGuidesForStudentsCommand = new AsyncCommand<object>(OpenGuidesForStudents);
        OpenDayNotesCommand = new AsyncCommand(OpenDayNotes);
        OpenDayPhotosCommand = new AsyncCommand(OpenDayPhotos);
        GotoLiveCommand = new AsyncCommand<object>(GotoLive);

    }

    private async Task GotoLive(object args)
    {
        var model = (DiaryModel)args;
        var url = model.PrepareLiveUrl(ApplicationContext.LoginInfo.User.Surname, ApplicationContext.LoginInfo.User.Name);
        if (string.IsNullOrEmpty(url))
            return;
        
        var Title = url.Split(new[] { "@@" }, StringSplitOptions.RemoveEmptyEntries)[0];
        try
        {
            string realUrl = url.Split(new[] { "@@" }, StringSplitOptions.RemoveEmptyEntries)[1];
            // On iOS the address goes to the system Launcher. Other platforms open it with Browser
            // in the system-preferred mode.
            if (Device.RuntimePlatform == "iOS")
            {
                await Launcher.OpenAsync(realUrl);

            }
            else
            {
                await Browser.OpenAsync(realUrl, BrowserLaunchMode.SystemPreferred);
            }
        }
        catch (Exception ex)
        {
            // Any failure in the try block, including a URL with no second part, ends in the same
            // generic error alert.
            ShowAlert(LocalizeText.GetFromResources("Error"), LocalizeText.GetFromResources("PleaseTryAgainLater"), "OK");
        }
    }

    private async Task OpenDayPhotos()
    {
        // Photos are looked up by the logged-in user's id and the calendar day only, not by the
        // selected child.
        await NavigationService.NavigateToAsync<DayPhotosView>(new DayPhotoParameter(ApplicationContext.LoginInfo.User.Id.ToString(), Date.Date)).ConfigureAwait(false);
    }

    private async Task OpenDayNotes()
    {
        // When no note exists for this user and day, an empty record is built but not saved. That
        // same object is filled and saved later only if the popup returns OK.
        var notesDb = await this.NotesDatabaseServices.GetNoteAsync(true, ApplicationContext.LoginInfo.User.Id.ToString(), date.Date).ConfigureAwait(false);
        string notes = string.Empty;
        if (notesDb == null)
        {
            notesDb = new DayNoteDbModel()
            {
                UserID = ApplicationContext.LoginInfo.User.Id.ToString(),
                Date = date.Date,
                Note = string.Empty,
            };
        }
        notes = notesDb.Note;

        // The completion source is passed to the notes popup. The method then waits on its task,
        // so it resumes only once that task is completed with a NotesResultModel.
        TaskCompletionSource<NotesResultModel> taskPersonalNotes = new TaskCompletionSource<NotesResultModel>();
        await NavigationService.NavigateToPopupAsync<NotesView>(new NotesParameter(notes, taskPersonalNotes)).ConfigureAwait(false);
        NotesResultModel notesResult = null;
        // ContinueWith with an async lambda yields a nested task, and Unwrap makes the await also
        // wait for the save. A canceled result or one with OkResult false leaves the stored note
        // untouched.
        await taskPersonalNotes.Task.ContinueWith(async result =>
        {
            if (result.IsCompleted && !result.IsCanceled)
            {
                notesResult = result.Result;
                if (notesResult.OkResult)
                {
                    notesDb.Note = notesResult.Notes;
                    await this.NotesDatabaseServices.SaveNoteAsync(notesDb).ConfigureAwait(false);
                }
            }
        }).Unwrap();
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        // Reset so that a student from an earlier navigation is not reused when no
        // StudentParameter arrives.
        parameterStudent = null;
        base.OnApplyParameters(parameters);

        if (parameters == null)
        {
            return;
        }

        if (parameters is StudentParameter)
        {
            StudentParameter parameter = (StudentParameter)parameters;
            parameterStudent = parameter.ParentStudentModel;
        }
        if (parameters is DiaryParameter)
        {
            DiaryParameter parameter = (DiaryParameter)parameters;
            // The refetch is suppressed here because OnNavigatedTo selects a child afterwards, and
            // that selection starts the fetch.
            RunDateChangeAction = false;
            Date = parameter.Date;
            RunDateChangeAction = true;
        }
    }

    /// <summary>
    /// Order matters here. The user type decides which controls show, then the child list, the date
    /// and finally the selected child are set, and the selection triggers the fetch.
    /// </summary>
    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        IsStudent = ApplicationContext.GetUserType() == UserType.Student;
        StudentSelectionVisible = !IsStudent;
        ShowStudentButtons = IsStudent;
        // Only parents get the child list. It is copied from AppShared.Childrens on the main
        // thread because Children is bound to the view.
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

        // The date is defaulted to now only when it was never set, so a date from a DiaryParameter
        // or from an earlier visit is kept. This assignment can fetch too, but it returns early if
        // no child is selected yet.
        if (Date == default(DateTime))
        {
            Date = DateTime.Now;
        }
        if (IsStudent)
        {
            // A student views their own diary through a model that carries only their StudentId.
            parameterStudent = new ParentStudentModel() { StudentId = Convert.ToInt32(ApplicationContext.LoginInfo.User.StudentId) };
        }
        // SetProperty runs onChanged only when the value differs, so assigning the already
        // selected object does not fetch again here.
        if (parameterStudent != null)
        {
            SelectedChildren = parameterStudent;
        }
        else if (Children.Count > 0)
        {
            SelectedChildren = Children[0];
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance. It blocks a second calendar while one is open and
    /// is cleared only after the popup returns.
    /// </summary>
    private static bool isCalendarOpen = false;

    private async Task OpenDiary()
    {
        if (isCalendarOpen)
        {
            return;
        }
        isCalendarOpen = true;
        var popup = ServiceHelper.GetService(typeof(CalendarPicker)) as CalendarPicker;
        // The popup receives the current date and MonthChanged, which it can call to get the days
        // worth marking for a month.
        await popup.SetSelectedDate(Date, MonthChanged).ConfigureAwait(false);
        await MainThreadHelper.ExecuteOnMainThread(async () =>
        {
            var result = await Application.Current.MainPage.ShowPopupAsync(popup).ConfigureAwait(false) as DateTime?;
            if (result != null)
            {
                // A null result means no day was picked and the date stays. Otherwise the Date
                // setter relabels and refetches.
                Date = (DateTime)result;
            }
            isCalendarOpen = false;
        }).ConfigureAwait(false);

    }
    private async Task OpenVideoAsync(object args)
    {
        var model = (DiaryModel)args;
        // Lessons without a video link are ignored. Otherwise the link is shown in a web-view
        // popup.
        if (string.IsNullOrEmpty(model.LessonVideo))
            return;
        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.WebView, model.LessonVideo, string.Empty)).ConfigureAwait(false);
    }
    private async Task OpenPdfAsync(object args)
    {
        var model = (DiaryModel)args;
        // A missing or empty PDF id does nothing. Otherwise the id, not a URL, is handed to the
        // PDF popup.
        if (model.LessonPdfId == null || model.LessonPdfId == Guid.Empty)
            return;
        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.PDF, string.Empty, model.LessonPdfId.Value.ToString())).ConfigureAwait(false);
    }

    private async Task OpenGuidesForStudents(object args)
    {
        string notes = ((DiaryModel)args).LessonNotes;

        // No completion source is passed here, so this method waits for no result and saves
        // nothing from the popup.
        await NavigationService.NavigateToPopupAsync<NotesView>(new NotesParameter(notes, null)).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the days of the given month that have diary entries. A "parent" role uses the
    /// selected child's id and any other role uses the user's own StudentId. A zero id, a null
    /// result or an empty result all give an empty list.
    /// </summary>
    private async Task<List<DateTime>> MonthChanged(int Month, int Year)
    {
        int studentId = 0;
        List<DateTime> SelectedDates = new List<DateTime>();
        if (ApplicationContext.LoginInfo.User.Role == "parent")
        {
            if (SelectedChildren != null)
            {
                studentId = SelectedChildren.StudentId;
            }
        }
        else
        {
            studentId = Convert.ToInt32(ApplicationContext.LoginInfo.User.StudentId);
        }
        if (studentId == 0)
        {
            return SelectedDates;
        }
        await CallWithCallBackAsync<ListResultDto<EntityDiaryDto>>(() =>
        {
            return MobileAppService.GetEntityDiary(new EntityDiaryInput()
            {
                AcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
                EntityId = studentId,
                EntityType = 1,
                Month = Month,
                Year = Year
            });
        },
        result =>
        {
            if (result == null)
            {
                return Task.CompletedTask;
            }
            if (result.Items.Count == 0)
            {
                return Task.CompletedTask;
            }
            foreach (var item in result.Items)
            {
                // Only the date part is kept, so entries on the same day at different times give
                // repeated identical dates.
                SelectedDates.Add(item.DiaryDate.Date);
            }
            return Task.CompletedTask;
        }).ConfigureAwait(false);
        return SelectedDates;
    }

    public async Task FetchDataAsync()
    {
        // Zero stands for "no child selected" and stops the fetch before any request.
        int studentId = 0;
        if (SelectedChildren != null)
        {
            studentId = SelectedChildren.StudentId;
        }

        if (studentId == 0)
        {
            return;
        }

        // The input captures the child and day at the start, and the callback compares them
        // against the current selection before showing anything.
        StudentDiaryInput input = new StudentDiaryInput()
        {
            StudentId = studentId,
            Date = date.Date
        };
        // Cleared right away so the previous day's lessons vanish while the request runs. An empty
        // or null answer leaves the list empty.
        ClassInfo.Clear();
        await CallWithCallBackAsync<ListResultDto<StudentDiaryDto>>(async () =>
        {
            return await MobileAppService.GetStudentDiary(input).ConfigureAwait(false);
        },
        async result =>
        {
            if (result == null)
            {
                return;
            }
            if (result.Items.Count == 0)
            {
                return;
            }
            // The answer comes back off the UI thread, so the shown list is filled on the main thread.
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // Only the answer for the day and child still chosen is shown, in place of any
                // earlier answer, so two overlapping fetches neither mix nor repeat entries.
                if (input.Date != date.Date || studentId != SelectedChildren?.StudentId)
                {
                    return Task.CompletedTask;
                }
                ClassInfo.Clear();
                // Lessons are listed by start time. Each is mapped to a DiaryModel, gets student
                // or parent flags from the current user type, and is always allowed to show the
                // live button.
                foreach (var item in result.Items.OrderBy(o => o.LessonStart))
                {
                    var model = TinyMapper.Map<DiaryModel>(item);
                    model.IsStudent = ApplicationContext.GetUserType() == UserType.Student;
                    model.IsParent = ApplicationContext.GetUserType() == UserType.Parent;
                    model.CanShowLiveButton = true;
                    ClassInfo.Add(model);
                }
                return Task.CompletedTask;
            }).ConfigureAwait(false);

        }).ConfigureAwait(false);
    }
}
