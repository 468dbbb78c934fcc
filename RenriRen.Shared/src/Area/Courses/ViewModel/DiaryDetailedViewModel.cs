/*
 * Drives the detail page for one lesson in a teacher's diary. Navigation parameters supply a
 * DiaryModel and a date, and the page can optionally reload that date's diary from the mobile
 * service to get the current copy of the lesson. It then sets visibility flags and reads the local
 * started-lesson record to set the switch. The switch, the all-present toggle and the commands
 * write records to local databases (lesson started, absences taken, personal notes) and send
 * absences or student notes to the mobile service. Popups return their result through a
 * TaskCompletionSource that the command awaits before saving. OnNavigatedTo relies on
 * OnApplyParameters having set SelectedLesson, Date and FetchData first.
 */
using System.Collections.ObjectModel;
using RenriRen.Shared.Area.Teacher.View;
using CommunityToolkit.Mvvm.ComponentModel;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Database;
using RenriRen.Shared.Services.Databases;
using RenriRen.Shared.Services.Interfaces;
using RenriRen.Shared.Localize;

using CommunityToolkit.Mvvm.Input;

using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Controls;
using Nelibur.ObjectMapper;
using System.Windows.Input;

namespace RenriRen.Shared.Area.Courses.ViewModel;

public class DiaryDetailedViewModel : BasePageViewModel
{
    readonly ILessonsDatabaseService LessonsDatabaseService;
    readonly IAbsencesTakenDatabaseService AbsencesTakenDatabaseService;
    readonly INotesDatabaseServices NotesDatabaseServices;
    readonly IMobileAppService MobileAppService;

    /// <summary>
    /// When false, FetchDiaryDataAsync hands back the model passed in by navigation instead of
    /// reloading the diary from the service.
    /// </summary>
    private bool FetchData;

    /// <summary>
    /// Copied from the fetched lesson and sent with student notes, while MarkAllPresentAsync reads
    /// SelectedLesson.DiaryId directly.
    /// </summary>
    private int DiaryId;
    /// <summary>
    /// Seeds the student-notes popup and holds the last text saved through it, so reopening the
    /// popup shows that text.
    /// </summary>
    private string NotesForStudent;

    public ICommand OpenPersonalNotesCommand { get; private set; }
    public ICommand LiveCommand { get; private set; }
    public ICommand AbsencesCommand { get; private set; }
    public ICommand OpenNotesForStudentsCommand { get; set; }
    public ICommand OpenPdfCommand { get; set; }
    public ICommand OpenVideoCommand { get; set; }

    private DiaryModel _SelectedLesson;
    public DiaryModel SelectedLesson
    {
        get { return _SelectedLesson; }
        set
        {
            SetProperty(ref _SelectedLesson, value);
        }
    }

    private DateTime? _Date;
    public DateTime? Date
    {
        get { return _Date; }
        set
        {
            // The text is built in the current culture: full weekday name, two-digit day, full
            // month name. A null date leaves an empty string.
            SetProperty(ref _Date, value, onChanged: (o, n) =>
            {
                if (n is not null)
                    DateStr = n.Value.ToString("dddd dd MMMM");
                else
                    DateStr = string.Empty;
            });
        }

    }

    private string _DateStr;
    public string DateStr
    {
        get { return _DateStr; }
        set
        {
            SetProperty(ref _DateStr, value);
        }
    }

    private bool _IsSwitchEnabled;
    public bool IsSwitchEnabled
    {
        get { return _IsSwitchEnabled; }
        set
        {
            SetProperty(ref _IsSwitchEnabled, value);
        }
    }

    private bool _IsSwitchOn;
    public bool IsSwitchOn
    {
        get { return _IsSwitchOn; }
        set
        {
            // Switching on, by the user or by CheckLessonStatus while loading, starts
            // SaveLessonStatus. Turning the switch off only disables absences; the local started
            // record is never removed here.
            SetProperty(ref _IsSwitchOn, value, onChanged: (oldValue, newValue) =>
            {
                // Absences can only be taken while the switch is on, and turning the switch off
                // disables them again.
                CanTakeAbsences = newValue;
                if (newValue)
                    AsyncRunner.Run(SaveLessonStatus());
            });
        }
    }

    private bool _CanTakeAbsences;
    public bool CanTakeAbsences
    {
        get { return _CanTakeAbsences; }
        set
        {
            SetProperty(ref _CanTakeAbsences, value);
        }
    }

    private bool _IsLiveVisible;
    public bool IsLiveVisible
    {
        get { return _IsLiveVisible; }
        set
        {
            SetProperty(ref _IsLiveVisible, value);
        }
    }

    private bool _AreAllPresent;
    /// <summary>
    /// Gates MarkAllPresentAsync so code that only reflects a result in AreAllPresent does not
    /// trigger a save.
    /// </summary>
    private bool AllPresentAction = true;
    /// <summary>
    /// Read by the AbsencesCommand predicate and cleared while an absences flow is running.
    /// </summary>
    private bool AbsencesCanExecute = true;

    public bool AreAllPresent
    {
        get { return _AreAllPresent; }
        set
        {
            SetProperty(ref _AreAllPresent, value, onChanged: (o, n) =>
            {
                // Setting the toggle to false never saves anything. Only setting it to true acts.
                if (!n) return;

                if (AllPresentAction)
                {
                    AsyncRunner.Run(MarkAllPresentAsync());
                }
            });
        }
    }

    private bool _IsVideoButtonVisible;
    public bool IsVideoButtonVisible
    {
        get { return _IsVideoButtonVisible; }
        set
        {
            SetProperty(ref _IsVideoButtonVisible, value);
        }
    }

    private bool _IsPdfButtonVisible;
    public bool IsPdfButtonVisible
    {
        get { return _IsPdfButtonVisible; }
        set
        {
            SetProperty(ref _IsPdfButtonVisible, value);
        }
    }

    private bool _AreButtonsVisible;
    public bool AreButtonsVisible
    {
        get { return _AreButtonsVisible; }
        set
        {
            SetProperty(ref _AreButtonsVisible, value);
        }
    }



    /// <summary>
    /// Every command wraps an async method. Only AbsencesCommand has a can-execute predicate, which
    /// reads AbsencesCanExecute.
    /// </summary>
    public DiaryDetailedViewModel(IDependencyObj dependencyObj, ILessonsDatabaseService lessonsDatabaseService, IAbsencesTakenDatabaseService absencesTakenDatabaseService, INotesDatabaseServices notesDatabaseServices, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        LessonsDatabaseService = lessonsDatabaseService;
        AbsencesTakenDatabaseService = absencesTakenDatabaseService;
        MobileAppService = mobileAppService;
        NotesDatabaseServices = notesDatabaseServices;

        OpenPersonalNotesCommand = new AsyncCommand(OpenPersonalNotes);
        LiveCommand = new AsyncCommand(Live);
        AbsencesCommand = new AsyncCommand(Absences, (args) => AbsencesCanExecute);
        OpenNotesForStudentsCommand = new AsyncCommand(OpenNotesForStudents);
        OpenPdfCommand = new AsyncCommand(OpenPdf);
        OpenVideoCommand = new AsyncCommand(OpenVideo);
    }


    public override void OnApplyParameters(IParameters parameters)
    {
        // Reset before anything else, so a call with null parameters leaves the next fetch using
        // the existing model without a reload.
        FetchData = false;
        base.OnApplyParameters(parameters);

        if (parameters == null) return;

        // The parameters must be a DiaryDetailedParameter, or this cast throws.
        var detailedParameter = (DiaryDetailedParameter)parameters;
        SelectedLesson = detailedParameter.DiaryModel;
        Date = detailedParameter.Date;
        FetchData = detailedParameter.FetchData;
        // The view model outlives the page, so the tick of the lesson opened before is cleared
        // (clearing it saves nothing).
        AreAllPresent = false;
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // Re-enabled on every visit, so the command is usable again even if an earlier absences
        // flow did not reach its end.
        AbsencesCanExecute = true;
        AsyncRunner.Run(FetchDataAsync());
    }

    private async Task FetchDataAsync()
    {
        // The callback receives the lesson from FetchDiaryDataAsync and spreads it over the page's
        // flags and fields.
        await CallWithCallBackAsync(FetchDiaryDataAsync, async result =>
        {
            SelectedLesson = result;

            // The switch can be operated only for a lesson in progress, but CheckLessonStatus
            // below still sets its position from the local record.
            IsSwitchEnabled = SelectedLesson.LessonState == DiaryState.InProgress;
            IsLiveVisible = SelectedLesson.IsLiveVisible;
            IsVideoButtonVisible = SelectedLesson.IsVideoButtonVisible;
            IsPdfButtonVisible = SelectedLesson.IsPdfButtonVisible;
            AreButtonsVisible = SelectedLesson.AreButtonsVisible;
            DiaryId = SelectedLesson.DiaryId;
            NotesForStudent = SelectedLesson.LessonNotes;

            // This runs last because turning the switch on starts SaveLessonStatus, which reads
            // SelectedLesson and Date and so needs the fetched lesson already in place.
            await CheckLessonStatus();
        });
    }

    private async Task<DiaryModel> FetchDiaryDataAsync()
    {
        // No reload is wanted, so the model that came with navigation is returned as is.
        if (!FetchData) return SelectedLesson;

        return await RefreshDiaryDataAsync().ConfigureAwait(false);
    }

    private async Task<DiaryModel> RefreshDiaryDataAsync()
    {
        // Reads every diary item for this teacher on the selected date and maps each to a
        // DiaryModel. The lesson is then picked out of that list.
        var result = await MobileAppService.GetTeacherDiary(new TeacherDiaryInput { TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId), Date = Date.Value.Date }).ConfigureAwait(false);
        var diaries = new List<DiaryModel>();

        foreach (var item in result.Items)
        {
            var entry = TinyMapper.Map<DiaryModel>(item);
            diaries.Add(entry);
        }

        // A lesson is matched on these fields rather than by id (the dashboard's model has none),
        // so a lesson whose times, room or course changed on the server since the model was passed
        // in yields null; its state is not matched, as it changes with the clock.
        return diaries.FirstOrDefault(x => x.LessonName == SelectedLesson.LessonName &&
                            x.LessonType == SelectedLesson.LessonType &&
                            x.LessonStart == SelectedLesson.LessonStart &&
                            x.LessonEnd == SelectedLesson.LessonEnd &&
                            x.ClassRoom == SelectedLesson.ClassRoom &&
                            x.Course == SelectedLesson.Course);
    }

    private async Task CheckLessonStatus()
    {
        // A local record means the lesson was started earlier. Setting IsSwitchOn to true then
        // runs SaveLessonStatus, which finds the same record and writes nothing.
        var lessonStatus = await LessonsDatabaseService.GetLessonStarted(Date.Value.Date, SelectedLesson, Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId));

        if (lessonStatus is not null)
            IsSwitchOn = true;
        else IsSwitchOn = false;
    }

    private async Task SaveLessonStatus()
    {
        var lessonStatus = await LessonsDatabaseService.GetLessonStarted(Date.Value.Date, SelectedLesson, Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId));

        // A record is written only when none exists, so toggling the switch repeatedly never
        // stores a second one.
        if (lessonStatus == null)
        {
            // The record keeps the lesson's name, date, start, teacher, room and course, but not
            // its end or type.
            var lessonStarted = new LessonStartedDbModel
            {
                LessonName = SelectedLesson.LessonName,
                Date = Date.Value.Date,
                LessonStart = SelectedLesson.LessonStart,
                TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                ClassRoom = SelectedLesson.ClassRoom,
                Course = SelectedLesson.Course
            };

            await LessonsDatabaseService.SaveLessonStarted(lessonStarted);
        }
    }

    private async Task OpenVideo()
    {
        // Nothing happens when there is no video link. Otherwise the link is shown in a WebView
        // popup.
        if (string.IsNullOrEmpty(SelectedLesson.LessonVideo))
            return;

        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.WebView, SelectedLesson.LessonVideo, string.Empty)).ConfigureAwait(false);
    }

    private async Task OpenPdf()
    {
        // A null id and an empty Guid both mean the lesson has no PDF, so no popup is opened.
        if (SelectedLesson.LessonPdfId is null || SelectedLesson.LessonPdfId == Guid.Empty)
            return;

        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.PDF, string.Empty, pdfId: SelectedLesson.LessonPdfId.Value.ToString())).ConfigureAwait(false);
    }

    private async Task Absences()
    {
        // Disabled until the whole flow, including saving, has finished, so the command cannot
        // start a second popup.
        AbsencesCanExecute = false;

        // Reloads the lesson so the popup is given the server's current absences rather than those
        // loaded when the page opened.
        SelectedLesson = await RefreshDiaryDataAsync().ConfigureAwait(false);

        // The absences popup completes this source with the edited list of students.
        var resultTask = new TaskCompletionSource<IList<StudentAbsenceItem>>();

        var studentAbsenceParameter = new StudentAbsencesParameter(SelectedLesson.Absences, resultTask);

        await NavigationService.NavigateToPopupAsync<StudentAbsenceView>(studentAbsenceParameter).ConfigureAwait(false);

        // Runs once the absences popup sets its result; a canceled source skips saving, but the
        // popup is still closed first and AbsencesCanExecute is restored once saving has ended.
        await resultTask.Task.ContinueWith(async (result) =>
        {
            await NavigationService.ClosePopUpAsync();

            if (result.IsCompleted && !result.IsCanceled)
            {
                var absencesResult = result.Result;

                var studentAbsencesInput = new ObservableCollection<StudentAbsenceCreateDto>();

                foreach (var absence in absencesResult)
                {
                    // Each popup item becomes one DTO that keeps its existing absence id and its
                    // HasAbsence flag. The absence type is left null.
                    var entry = new StudentAbsenceCreateDto
                    {
                        DiaryId = SelectedLesson.DiaryId,
                        StudentId = absence.StudentId,
                        AbsencesTypeId = null,
                        HasAbsence = absence.HasAbsence,
                        TenantId = ApplicationContext.CurrentTenant.TenantId,
                        Id = absence.AbsenceId
                    };

                    studentAbsencesInput.Add(entry);
                }

                // A local taken-absences record is written only when none exists yet for this
                // date, lesson and teacher.
                var absencesTaken = await AbsencesTakenDatabaseService.GetTakenAbsencesAsync(Date.Value.Date, SelectedLesson, Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId));

                if (absencesTaken is null)
                {
                    var takenAbsencesDB = new TakenAbsencesDbModel
                    {
                        LessonName = SelectedLesson.LessonName,
                        Date = Date.Value.Date,
                        LessonStart = SelectedLesson.LessonStart,
                        TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                        ClassRoom = SelectedLesson.ClassRoom,
                        Course = SelectedLesson.Course
                    };

                    await AbsencesTakenDatabaseService.SaveAbsencesAsync(takenAbsencesDB);
                }

                await CallWithCallBackAsync(async () =>
                {
                    await MobileAppService.CreateOrEditStudentAbsencesInDiary(studentAbsencesInput);
                });

                // AllPresentAction is cleared around this set so that reflecting the popup result
                // in the switch does not also run MarkAllPresentAsync and overwrite the absences
                // just sent with everyone present.
                AllPresentAction = false;
                // The toggle is on only when no student is marked absent. For example, with three
                // students and one absent it is off. An empty list also turns it on, because All
                // returns true for no items.
                AreAllPresent = absencesResult.All(x => x.HasAbsence == false);
                AllPresentAction = true;
            }

        }).Unwrap().ConfigureAwait(false);

        // Reached only after the continuation, and the save it awaits, has completed.
        AbsencesCanExecute = true;
    }

    private async Task Live()
    {
        // The prepared string is expected to hold two parts separated by "@@". The second part is
        // the address that gets opened.
        var url = SelectedLesson.PrepareLiveUrl(ApplicationContext.LoginInfo.User.Surname,
            ApplicationContext.LoginInfo.User.Name);

        if (!string.IsNullOrEmpty(url)) //prepare url
        {
            var deviceType = url.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries)[0];

            try
            {
                var urlStr = url.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries)[1];

                // On iOS the address goes to Launcher.OpenAsync, and on other platforms to the
                // system-preferred browser.
                if (Device.RuntimePlatform == Device.iOS)
                    await Launcher.OpenAsync(urlStr);
                else await Browser.OpenAsync(urlStr, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                // An unexpected error occurred. No browser may be installed on the device.
                ShowAlert(LocalizeText.GetFromResources("Error"), LocalizeText.GetFromResources("PleaseTryAgainLater"), "OK");
            }
        }
    }

    private async Task OpenPersonalNotes()
    {
        var taskPersonalNotes = new TaskCompletionSource<NotesResultModel>();

        // Personal notes are stored per user name, date and lesson start. The existing text, if
        // any, seeds the popup.
        var dayNote = await NotesDatabaseServices.GetNoteAsync(false, ApplicationContext.LoginInfo.User.UserName, Date.Value.Date, SelectedLesson.LessonStart);
        string? noteValue = string.Empty;

        if (dayNote is not null)
        {
            noteValue = dayNote.Note;
        }

        await NavigationService.NavigateToPopupAsync<NotesView>(new NotesParameter(noteValue, taskPersonalNotes)).ConfigureAwait(false);

        NotesResultModel? notesResult = null;

        await taskPersonalNotes.Task.ContinueWith(async (result) =>
        {
            if (result.IsCompleted && !result.IsCanceled)
            {
                notesResult = result.Result;

                // A result without OkResult means the popup was dismissed without saving, so the
                // stored note is left unchanged.
                if (!notesResult.OkResult) return;

                if (dayNote is null)
                {
                    dayNote = new DayNoteDbModel
                    {
                        UserID = ApplicationContext.LoginInfo.User.UserName,
                        Date = Date.Value.Date,
                        Note = notesResult.Notes,
                        LessonStart = SelectedLesson.LessonStart
                    };
                }
                else
                {
                    dayNote.Note = notesResult.Notes;
                }

                // Saving empty text deletes the note, so clearing the text in the popup removes
                // the stored note rather than keeping an empty one.
                if (!string.IsNullOrEmpty(dayNote.Note))
                {
                    await NotesDatabaseServices.SaveNoteAsync(dayNote);
                }
                else
                {
                    await NotesDatabaseServices.DeleteNoteAsync(dayNote);
                }
            }
        }).Unwrap();
    }

    private async Task OpenNotesForStudents()
    {
        var taskNotesForStudents = new TaskCompletionSource<NotesResultModel>();

        await NavigationService.NavigateToPopupAsync<NotesView>(new NotesParameter(NotesForStudent, taskNotesForStudents)).ConfigureAwait(false);

        NotesResultModel? notesResult = null;

        await taskNotesForStudents.Task.ContinueWith(async (result) =>
        {
            if (result.IsCompleted && !result.IsCanceled)
            {
                notesResult = result.Result;

                if (!notesResult.OkResult) return;

                // Both the field and the model are updated, so the popup shows the new text when
                // reopened and the model carries it.
                NotesForStudent = notesResult.Notes;
                SelectedLesson.LessonNotes = NotesForStudent;

                var absencesTaken = await AbsencesTakenDatabaseService.GetTakenAbsencesAsync(Date.Value.Date, SelectedLesson, Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId));

                // A local taken-absences record marks absences as submitted. Without one, the
                // model's earlier value is sent as is.
                if (absencesTaken is not null)
                {
                    SelectedLesson.AreAbsencesBeenTaken = true;
                }

                await CallWithCallBackAsync(async () =>
                {
                    await MobileAppService.CreateOrEditTeacherDiaryNotes(new TeacherDiaryNotesDto
                    {
                        TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                        DiaryId = DiaryId,
                        Notes = NotesForStudent,
                        AbsencesSubmitted = SelectedLesson.AreAbsencesBeenTaken
                    });
                });
            }
        }).Unwrap();
    }

    /// <summary>
    /// Records locally that absences were taken, then tells the server that absences were submitted
    /// with the current lesson notes. Finally it sends every student in SelectedLesson.Absences as
    /// present, keeping each existing absence id. The list used is the one already loaded and is
    /// not reloaded from the service.
    /// </summary>
    private async Task MarkAllPresentAsync()
    {
        // Like Absences, the record is keyed by the date alone, which the diary looks it up by.
        var absencesTaken = await AbsencesTakenDatabaseService.GetTakenAbsencesAsync(Date.Value.Date, SelectedLesson, Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId));

        if (absencesTaken is null)
        {
            var takenAbsencesDB = new TakenAbsencesDbModel
            {
                LessonName = SelectedLesson.LessonName,
                Date = Date.Value.Date,
                LessonStart = SelectedLesson.LessonStart,
                TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                ClassRoom = SelectedLesson.ClassRoom,
                Course = SelectedLesson.Course
            };

            await AbsencesTakenDatabaseService.SaveAbsencesAsync(takenAbsencesDB);
        }

        // The notes call goes first and the absences call second. Each is wrapped in its own
        // CallWithCallBackAsync.
        await CallWithCallBackAsync(async () =>
        {
            await MobileAppService.CreateOrEditTeacherDiaryNotes(new TeacherDiaryNotesDto
            {
                TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                DiaryId = SelectedLesson.DiaryId,
                Notes = SelectedLesson.LessonNotes,
                AbsencesSubmitted = true,
            });
        });

        var studentAbsencesInput = new ObservableCollection<StudentAbsenceCreateDto>();

        foreach (var absence in SelectedLesson.Absences)
        {
            var entry = new StudentAbsenceCreateDto
            {
                DiaryId = SelectedLesson.DiaryId,
                StudentId = absence.StudentId,
                AbsencesTypeId = null,
                HasAbsence = false,
                TenantId = ApplicationContext.CurrentTenant.TenantId,
                Id = absence.AbsenceId
            };

            studentAbsencesInput.Add(entry);
        }

        await CallWithCallBackAsync(async () =>
        {
            await MobileAppService.CreateOrEditStudentAbsencesInDiary(studentAbsencesInput);
        });
    }
}
