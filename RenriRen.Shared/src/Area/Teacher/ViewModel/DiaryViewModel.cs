/*
 * Drives a teacher's diary page by holding a selected day, loading that day's lessons from the
 * mobile app service and flagging each lesson from the local absences and notes databases. It also
 * exposes commands for a calendar popup, lesson PDF and video popups, a live-session link and a
 * lesson detail page. Setting Date reformats the month and weekday labels and normally reloads the
 * lessons. OnApplyParameters sets the date with reloading switched off, and OnNavigatedTo then
 * does the load. The calendar popup calls MonthChanged to learn which days of a shown month have
 * diary entries.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using ABPConnector;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Services.Databases;
using RenriRen.Shared.Services.Interfaces;
using Nelibur.ObjectMapper;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.Teacher.ViewModel;

public class DiaryViewModel : BasePageViewModel
{
    #region PUBLIC Commands

    public ICommand OpenDiaryCommand { get; private set; }
    public ICommand OpenPdfCommand { get; private set; }
    public ICommand OpenVideoCommand { get; private set; }
    public ICommand LiveCommand { get; private set; }
    public ICommand GotoDiaryDetailedCommand { get; private set; }

    #endregion

    #region PUBLIC PROPERTIES

    public DateTime Date
    {
        get => date;
        // The callback reformats both labels with a culture picked from the app language: "el"
        // gives el-GR, and every other language gives en-GB. "MMMM yyyy" yields the full month
        // name and a four-digit year, and "dddd" yields the full weekday name.
        set => this.SetProperty(ref date, value, nameof(Date), (oldValue, newValue) =>
        {
            var culture = "";
            if (ApplicationContext.Configuration.Localization.CurrentLanguage.Name == "el")
                culture = "el-GR";
            else
                culture = "en-GB";

            var cultureInfo = new CultureInfo(culture);
            MonthAndYear = date.ToString("MMMM yyyy", cultureInfo);
            DayDescription = date.ToString("dddd", cultureInfo);

            // The fetch is started through AsyncRunner and not awaited, so the setter returns
            // before loading ends. A teacher id that converts to 0 makes FetchDataAsync return
            // without loading.
            if (RunDateChangeAction)
                AsyncRunner.Run(FetchDataAsync(Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId)), null);
        });
    }

    public string MonthAndYear
    {
        get => _MonthAndYear;
        set => this.SetProperty(ref _MonthAndYear, value);
    }

    public string DayDescription
    {
        get => _DayDescription;
        set => this.SetProperty(ref _DayDescription, value);
    }

    public ObservableCollection<DiaryModel> ClassInfo
    {
        get => _classInfo;
        set => this.SetProperty(ref _classInfo, value);
    }

    #endregion

    #region PRIVATE MEMBERS

    private readonly IMobileAppService MobileAppService;
    private readonly INotesDatabaseServices NotesDatabaseServices;
    private readonly IAbsencesTakenDatabaseService AbsencesTakenDatabaseService;
    DateTime date;
    string _MonthAndYear;
    string _DayDescription;
    ObservableCollection<DiaryModel> _classInfo;
    /// <summary>
    /// The flag is static, so one open calendar blocks OpenDiary on every instance of this view
    /// model until that popup closes.
    /// </summary>
    static bool isCalendarOpen = false;
    /// <summary>
    /// The flag is false only while OnApplyParameters assigns Date, so the setter skips its fetch
    /// there.
    /// </summary>
    private bool RunDateChangeAction = true;

    #endregion

    #region CONSTRUCTOR

    public DiaryViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService, INotesDatabaseServices notesDatabaseServices, IAbsencesTakenDatabaseService absencesTakenDatabaseService)
        : base(dependencyObj)
    {
        // The collection starts empty so FetchDataAsync can clear it and add to it without a null
        // check.
        ClassInfo = [];
        MobileAppService = mobileAppService;
        NotesDatabaseServices = notesDatabaseServices;
        AbsencesTakenDatabaseService = absencesTakenDatabaseService;

        OpenDiaryCommand = new MvvmHelpers.Commands.AsyncCommand(OpenDiary);
        OpenPdfCommand = new MvvmHelpers.Commands.AsyncCommand<object>(OpenPdfAsync);
        OpenVideoCommand = new MvvmHelpers.Commands.AsyncCommand<object>(OpenVideoAsync);
        LiveCommand = new MvvmHelpers.Commands.AsyncCommand<object>(LiveAsync);
        GotoDiaryDetailedCommand = new MvvmHelpers.Commands.AsyncCommand<object>(GotoDiaryDetailed);
    }

    #endregion

    #region PUBLIC METHODS

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);

        if (parameters == null)
            return;

        // Any non-null parameters object must be a DiaryParameter, or this cast throws
        // InvalidCastException.
        var diaryParameter = (DiaryParameter)parameters;

        RunDateChangeAction = false;
        Date = diaryParameter.Date;
        // The flag is restored right away, so later date changes, such as a calendar pick, reload
        // as usual.
        RunDateChangeAction = true;
    }

    #endregion

    #region PRIVATE METHODS

    async Task GotoDiaryDetailed(object args)
    {
        var diaryModel = (DiaryModel)args;
        await NavigationService.NavigateToAsync<DiaryDetailedView>(new DiaryDetailedParameter(diaryModel, Date, false)).ConfigureAwait(false);
    }

    async Task LiveAsync(object args)
    {
        var diaryModel = (DiaryModel)args;

        var url = diaryModel.PrepareLiveUrl(ApplicationContext.LoginInfo.User.Surname, ApplicationContext.LoginInfo.User.Name);

        if (!string.IsNullOrEmpty(url))
        {
            // The prepared URL is split on "@@" with empty pieces dropped. The first piece is kept
            // as token.
            var token = url.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries)[0];
            try
            {
                // The second piece is the address that is opened. If it is missing, the index
                // throws inside the try, and the user gets the same error alert as for a failed
                // launch.
                var newUrl = url.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries)[1];

                // iOS hands the address to Launcher, while other platforms open it in the
                // system-preferred browser.
                if (Device.RuntimePlatform == Device.iOS)
                    await Launcher.OpenAsync(newUrl);
                else
                    await Browser.OpenAsync(newUrl, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                ShowAlert(LocalizeText.GetFromResources("Error"), LocalizeText.GetFromResources("PleaseTryAgainLater"), "OK");
            }
        }
    }

    async Task OpenVideoAsync(object args)
    {
        var diaryModel = (DiaryModel)args;

        // A lesson with no video value does nothing.
        if (string.IsNullOrEmpty(diaryModel.LessonVideo))
            return;

        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.WebView, diaryModel.LessonVideo, string.Empty)).ConfigureAwait(false);
    }

    async Task OpenPdfAsync(object args)
    {
        var diaryModel = (DiaryModel)args;

        // A null or empty Guid means there is no PDF, so no popup opens. Otherwise the id is
        // passed as a string.
        if (diaryModel.LessonPdfId is null || diaryModel.LessonPdfId == Guid.Empty)
            return;

        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.PDF, string.Empty, pdfId: $"{diaryModel.LessonPdfId.Value}")).ConfigureAwait(false);
    }

    async Task OpenDiary()
    {
        // This guard stops a second tap from opening another calendar while one is showing.
        if (isCalendarOpen)
            return;

        isCalendarOpen = true;

        var popup = ServiceHelper.GetService(typeof(CalendarPicker)) as CalendarPicker;

        // The picker gets the current date and MonthChanged, which it can call to fetch the days
        // to mark for a month.
        await popup.SetSelectedDate(Date, MonthChanged).ConfigureAwait(false);

        // The popup is shown on the main thread because the awaits before it use
        // ConfigureAwait(false) and may resume elsewhere.
        await MainThreadHelper.ExecuteOnMainThread(async () =>
        {
            var result = await Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(popup);

            // A null result, such as a dismissed popup, keeps the date. A picked date goes through
            // the setter, which reloads the lessons.
            if (result is not null)
            {
                Date = (DateTime)result;
            }

            isCalendarOpen = false;
        }).ConfigureAwait(false);
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();

        // A first visit with no date passed in starts on today (local), and the setter loads it; a
        // date already set, either earlier or through OnApplyParameters, is not reassigned, so it
        // is loaded here.
        if (Date == default(DateTime))
        {
            Date = DateTime.Now;
        }
        else
        {
            AsyncRunner.Run(FetchDataAsync(Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId)), null);
        }
    }

    public async Task FetchDataAsync(int teacherId)
    {
        // An id of 0 returns before ClassInfo is cleared, so any lessons already listed stay.
        if (teacherId == 0)
            return;

        // Date.Date drops the time of day, so a Date of DateTime.Now asks for the whole day.
        var input = new TeacherDiaryInput() { TeacherId = teacherId, Date = Date.Date };

        await SetBusyAsync(async () =>
        {
            // The list is cleared before the call, so a failed call or an empty result leaves it
            // empty, not stale.
            ClassInfo.Clear();

            await this.CallWithCallBackAsync(async () =>
            {
                return await MobileAppService.GetTeacherDiary(input);
            }, async (result) =>
            {
                if (result is not null && result.Items.Count > 0)
                {
                    await MainThreadHelper.ExecuteOnMainThread(async () =>
                    {
                        // Lessons are added in order of start time and one at a time on the main
                        // thread, so the bound UI updates as each lesson arrives.
                        foreach (var item in result.Items.OrderBy(o => o.LessonStart))
                        {
                            var diaryModel = TinyMapper.Map<DiaryModel>(item);

                            diaryModel.IsTeacher = true;

                            // Any non-null record of taken absences for this day and lesson marks
                            // the lesson.
                            var absencesTaken = await AbsencesTakenDatabaseService.GetTakenAbsencesAsync(Date.Date, diaryModel, Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId));
                            if (absencesTaken != null)
                                diaryModel.AreAbsencesBeenTaken = true;

                            // The first argument is true only when the user's role is exactly
                            // "student". The note is looked up by user name, day and lesson start.
                            var note = await NotesDatabaseServices.GetNoteAsync(ApplicationContext.LoginInfo.User.Role == "student", ApplicationContext.LoginInfo.User.UserName, Date.Date, diaryModel.LessonStart);
                            if (note != null)
                                diaryModel.HasPersonalNotes = true;

                            ClassInfo.Add(diaryModel);
                        }
                    }).ConfigureAwait(false);
                }
            });
        });
    }

    async Task<List<DateTime>> MonthChanged(int Month, int Year)
    {
        // The list stays empty when the call returns null or no items.
        var SelectedDates = new List<DateTime>();

        var entityDiary = new EntityDiaryInput()
        {
            AcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
            EntityId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
            EntityType = 2,
            Month = Month,
            Year = Year
        };

        await this.CallWithCallBackAsync(async () =>
        {
            return await MobileAppService.GetEntityDiary(entityDiary);
        }, (result) =>
        {
            if (result == null)
                return Task.CompletedTask;

            if (result.Items.Count == 0)
                return Task.CompletedTask;

            foreach (var item in result.Items)
            {
                // Each diary date has its time removed before it is added. Repeated days are not
                // merged.
                SelectedDates.Add(item.DiaryDate.Date);
            }

            return Task.CompletedTask;
        }).ConfigureAwait(false);

        return SelectedDates;
    }

    #endregion
}
