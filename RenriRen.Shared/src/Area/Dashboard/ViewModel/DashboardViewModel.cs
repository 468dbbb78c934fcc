/*
 * Drives the dashboard page for teachers, parents and students. Each time the page is shown, it
 * reads the user type from ApplicationContext, sets the visibility flags on the main thread, and
 * then starts background loads without waiting for them: the shared loads (photo, organization,
 * notifications, user info) run in parallel, and one role-specific load runs beside them. Teacher
 * and student diary results are spread over eight fixed day slots, from today to seven days ahead,
 * each with its own date, diary list and visibility flag. Changing the profile photo opens a
 * source popup; the chosen image is resized, uploaded as a multipart form, set as the picture id
 * and saved in the stored login info. Server calls go through CallWithCallBackAsync, and results
 * are applied in success callbacks that touch the bound collections on the main thread while
 * holding a lock on the collection.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RenriRen.Shared.Models;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Services;
using RenriRen.Shared.Services.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Infrastructure.Interfaces;
using MvvmHelpers.Commands;
using MvvmHelpers;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Models.Notifications;
using ABPConnector;
using RenriRen.Shared.Area.Dashboard.View;
using RenriRen.Shared.Infrastructure;
using System.Net.Http.Headers;
using Flurl.Http.Content;
using RenriRen.Shared.Dtos.Profile;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Styles;
using RenriRen.Shared.Services.Databases;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics.Platform;
using RenriRen.Shared.Models.MessengerParameters;
using Nelibur.ObjectMapper;
using System.Collections.Generic;
using RenriRen.Shared.Area.Notifications.View;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.Teacher.View;


namespace RenriRen.Shared.Area.Dashboard.ViewModel
{
    /// <summary>
    /// Holds the state the dashboard view binds to. The base class supplies the NavigationService,
    /// PopupNavigation, GenericDataDatabaseService, SetBusyAsync and CallWithCallBackAsync members
    /// used throughout.
    /// </summary>
    public class DashboardViewModel : BasePageViewModel
    {
        /// <summary>
        /// Server calls for diaries, teaching hours, a parent's students, organization data and
        /// logo, notifications and user info.
        /// </summary>
        private readonly IMobileAppService MobileAppService;
        /// <summary>
        /// Reads a profile picture by id, uploads new picture bytes and sets the uploaded token as
        /// the user's picture.
        /// </summary>
        private readonly IProfileAppService ProfileAppService;
        /// <summary>
        /// Source of camera shots for TakeProfilePhotoAsync.
        /// </summary>
        private readonly IImageService ImageService;
        /// <summary>
        /// Stores the theme chosen per user name; SetTheme reads it once, at construction.
        /// </summary>
        private readonly IThemeDatabaseServices ThemeDatabaseServices;

        #region Public Commands

        /// <summary>
        /// Every command is created once in the constructor. The generic ones receive the tapped
        /// item as object and cast it to the type the target page needs, so binding a different
        /// parameter type throws an InvalidCastException.
        /// </summary>
        public ICommand GotoAboutCommand { get; private set; }
        public ICommand ChangeProfilePhotoCommand { get; private set; }
        public ICommand GotoNotificationDetailedCommand { get; private set; }
        public ICommand GotoDiaryDetailedCommand { get; private set; }
        public ICommand GotoStudentDiaryCommand { get; private set; }
        public ICommand GotoStudentGradesCommand { get; private set; }
        public ICommand GotoStudentAbsencesCommand { get; private set; }
        public ICommand GotoDiaryDateCommand { get; private set; }
        #endregion Public Commands


        #region Public Properties

        /// <summary>
        /// Initials from ApplicationContext, set on each navigation and shown in place of the photo
        /// while ShowNameFirstLetters is true.
        /// </summary>
        string _NameFirstLetters;
        public string NameFirstLetters
        {
            get
            {
                return _NameFirstLetters;
            }
            set
            {
                SetProperty(ref _NameFirstLetters, value);
            }
        }
        /// <summary>
        /// GetUserPhoto sets this true when the stored picture id is not a Guid or the server
        /// returns an empty picture, and false once a picture is decoded; a successful upload also
        /// sets it false.
        /// </summary>
        bool _ShowNameFirstLetters;
        public bool ShowNameFirstLetters
        {
            get
            {
                return _ShowNameFirstLetters;
            }
            set
            {
                SetProperty(ref _ShowNameFirstLetters, value);
            }
        }
        /// <summary>
        /// Decoded bytes of the current profile picture. The Photo stream factory in GetUserPhoto
        /// reads this field each time it runs, and CloneProfilePicture replaces it with its own
        /// copy after an upload.
        /// </summary>
        byte[] profilePictureBytes;

        /// <summary>
        /// Built from a stream factory, so every request for the image opens a fresh MemoryStream
        /// instead of reusing a read-to-end stream.
        /// </summary>
        ImageSource _Photo;
        public ImageSource Photo
        {
            get
            {
                return _Photo;
            }
            set
            {
                SetProperty(ref _Photo, value);
            }
        }
        string _UserName;
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                SetProperty(ref _UserName, value);
            }
        }
        /// <summary>
        /// Organization logo decoded from base64 in GetTenantInformation; it stays unset when the
        /// organization has no LogoId or the picture call returns null.
        /// </summary>
        ImageSource _Logo;
        public ImageSource Logo
        {
            get
            {
                return _Logo;
            }
            set
            {
                SetProperty(ref _Logo, value);
            }
        }
        /// <summary>
        /// Recomputed from Notifications.Any() after every fill or removal, so it mirrors whether
        /// at least one unread item is shown.
        /// </summary>
        bool _HasNotifications;
        public bool HasNotifications
        {
            get
            {
                return _HasNotifications;
            }
            set
            {
                SetProperty(ref _HasNotifications, value);
            }
        }

        /// <summary>
        /// Unread notifications only. GetNotifications clears and refills it and
        /// NotificationClosedAction removes items; both do so on the main thread while locked on
        /// this instance.
        /// </summary>
        ObservableRangeCollection<NotificationsListItem> _Notifications;
        public ObservableRangeCollection<NotificationsListItem> Notifications
        {
            get
            {
                return _Notifications;
            }
            set
            {
                SetProperty(ref _Notifications, value);
            }
        }

        int _VisibleIndexCard;
        public int VisibleIndexCard
        {
            get
            {
                return _VisibleIndexCard;
            }
            set
            {
                SetProperty(ref _VisibleIndexCard, value);
            }
        }

        /// <summary>
        /// String form of the current month's total hours returned by the server for a teacher.
        /// </summary>
        string _TeachingHours;
        public string TeachingHours
        {
            get
            {
                return _TeachingHours;
            }
            set
            {
                SetProperty(ref _TeachingHours, value);
            }
        }

        /// <summary>
        /// Name of the current month, formatted in Greek or British English depending on the app
        /// language.
        /// </summary>
        string _MonthTeachingHours;
        public string MonthTeachingHours
        {
            get
            {
                return _MonthTeachingHours;
            }
            set
            {
                SetProperty(ref _MonthTeachingHours, value);
            }
        }

        /// <summary>
        /// True only when the user type is Teacher; set on each navigation.
        /// </summary>
        bool _TeacherHoursIsVisible;
        public bool TeacherHoursIsVisible
        {
            get
            {
                return _TeacherHoursIsVisible;
            }
            set
            {
                SetProperty(ref _TeacherHoursIsVisible, value);
            }
        }

        /// <summary>
        /// Reset to false on each navigation and set true as soon as GetTeacherDiaryAsync or
        /// GetStudentDiaryAsync starts, before their requests return.
        /// </summary>
        bool _CardViewIsVisible;
        public bool CardViewIsVisible
        {
            get
            {
                return _CardViewIsVisible;
            }
            set
            {
                SetProperty(ref _CardViewIsVisible, value);
            }
        }

        /// <summary>
        /// First of eight day slots (today, then one to seven days ahead), each made of a
        /// visibility flag, a lesson date and a diary list. A slot is shown only when some diary
        /// item's LessonDate falls on its day.
        /// </summary>
        bool _DashboardCardItemModelTodayVisible;
        public bool DashboardCardItemModelTodayVisible
        {
            get
            {
                return _DashboardCardItemModelTodayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelTodayVisible, value);
            }
        }

        /// <summary>
        /// Holds the item's LessonDate with the time removed, so it equals DateTime.Today whenever
        /// the slot is visible.
        /// </summary>
        DateTime _DashboardCardItemModelTodayLessonDate;
        public DateTime DashboardCardItemModelTodayLessonDate
        {
            get
            {
                return _DashboardCardItemModelTodayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelTodayLessonDate, value);
            }
        }


        /// <summary>
        /// Replaced by a new list from MapDiarySource rather than edited in place, so SetProperty
        /// sees a new reference and raises the change.
        /// </summary>
        IList<DiaryModel> _DashboardCardItemModelTodayDiaries;
        public IList<DiaryModel> DashboardCardItemModelTodayDiaries
        {
            get
            {
                return _DashboardCardItemModelTodayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelTodayDiaries, value);
            }
        }



        /// <summary>
        /// Slot for one day ahead; filled when an item's LessonDate.Date equals DateTime.Today plus
        /// one day.
        /// </summary>
        bool _DashboardCardItemModelAdd1DayVisible;
        public bool DashboardCardItemModelAdd1DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd1DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd1DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd1DayLessonDate;
        public DateTime DashboardCardItemModelAdd1DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd1DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd1DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd1DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd1DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd1DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd1DayDiaries, value);
            }
        }




        /// <summary>
        /// Slot for two days ahead; filled the same way as the others, with an offset of two days.
        /// </summary>
        bool _DashboardCardItemModelAdd2DayVisible;
        public bool DashboardCardItemModelAdd2DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd2DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd2DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd2DayLessonDate;
        public DateTime DashboardCardItemModelAdd2DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd2DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd2DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd2DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd2DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd2DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd2DayDiaries, value);
            }
        }



        /// <summary>
        /// Slot for three days ahead.
        /// </summary>
        bool _DashboardCardItemModelAdd3DayVisible;
        public bool DashboardCardItemModelAdd3DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd3DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd3DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd3DayLessonDate;
        public DateTime DashboardCardItemModelAdd3DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd3DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd3DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd3DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd3DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd3DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd3DayDiaries, value);
            }
        }



        /// <summary>
        /// Slot for four days ahead.
        /// </summary>
        bool _DashboardCardItemModelAdd4DayVisible;
        public bool DashboardCardItemModelAdd4DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd4DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd4DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd4DayLessonDate;
        public DateTime DashboardCardItemModelAdd4DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd4DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd4DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd4DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd4DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd4DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd4DayDiaries, value);
            }
        }



        /// <summary>
        /// Slot for five days ahead.
        /// </summary>
        bool _DashboardCardItemModelAdd5DayVisible;
        public bool DashboardCardItemModelAdd5DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd5DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd5DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd5DayLessonDate;
        public DateTime DashboardCardItemModelAdd5DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd5DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd5DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd5DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd5DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd5DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd5DayDiaries, value);
            }
        }



        /// <summary>
        /// Slot for six days ahead.
        /// </summary>
        bool _DashboardCardItemModelAdd6DayVisible;
        public bool DashboardCardItemModelAdd6DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd6DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd6DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd6DayLessonDate;
        public DateTime DashboardCardItemModelAdd6DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd6DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd6DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd6DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd6DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd6DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd6DayDiaries, value);
            }
        }



        /// <summary>
        /// Slot for seven days ahead, the last one; diary items dated further out are never shown.
        /// </summary>
        bool _DashboardCardItemModelAdd7DayVisible;
        public bool DashboardCardItemModelAdd7DayVisible
        {
            get
            {
                return _DashboardCardItemModelAdd7DayVisible;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd7DayVisible, value);
            }
        }

        DateTime _DashboardCardItemModelAdd7DayLessonDate;
        public DateTime DashboardCardItemModelAdd7DayLessonDate
        {
            get
            {
                return _DashboardCardItemModelAdd7DayLessonDate;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd7DayLessonDate, value);
            }
        }


        IList<DiaryModel> _DashboardCardItemModelAdd7DayDiaries;
        public IList<DiaryModel> DashboardCardItemModelAdd7DayDiaries
        {
            get
            {
                return _DashboardCardItemModelAdd7DayDiaries;
            }
            set
            {
                SetProperty(ref _DashboardCardItemModelAdd7DayDiaries, value);
            }
        }








        /// <summary>
        /// A parent's students. FetchParentStudentsAsync clears and refills it on the main thread
        /// while locked on this instance, and copies it into AppShared.Childrens.
        /// </summary>
        ObservableRangeCollection<ParentStudentModel> _Children;
        public ObservableRangeCollection<ParentStudentModel> Children
        {
            get
            {
                return _Children;
            }
            set
            {
                SetProperty(ref _Children, value);
            }
        }

        /// <summary>
        /// True only when the user type is Parent; set on each navigation.
        /// </summary>
        bool _IsChildrenListVisible;
        public bool IsChildrenListVisible
        {
            get
            {
                return _IsChildrenListVisible;
            }
            set
            {
                SetProperty(ref _IsChildrenListVisible, value);
            }
        }

        /// <summary>
        /// Filled from the user info's EducationClassDirection, only when the stored role is
        /// "student".
        /// </summary>
        string _ClassLabel;
        public string ClassLabel
        {
            get
            {
                return _ClassLabel;
            }
            set
            {
                SetProperty(ref _ClassLabel, value);
            }
        }

        /// <summary>
        /// Filled from the user info's Course, only when the stored role is "student".
        /// </summary>
        string _GroupLabel;
        public string GroupLabel
        {
            get
            {
                return _GroupLabel;
            }
            set
            {
                SetProperty(ref _GroupLabel, value);
            }
        }

        /// <summary>
        /// GetUserInformation sets it true for the role string "student" and false for every other
        /// role.
        /// </summary>
        bool _ClassAndGroupIsVisible;
        public bool ClassAndGroupIsVisible
        {
            get
            {
                return _ClassAndGroupIsVisible;
            }
            set
            {
                SetProperty(ref _ClassAndGroupIsVisible, value);
            }
        }



        #endregion Public Properties

        /// <summary>
        /// Wires services and commands, creates empty collections and starts loading the theme. No
        /// data is fetched here; that happens in OnNavigatedTo.
        /// </summary>
        public DashboardViewModel(IDependencyObj dependencyObj,
                              IMobileAppService  mobileAppService,
                              IProfileAppService profileAppService,
                              IThemeDatabaseServices themeDatabaseServices,
                              IImageService imageService)
                              : base(dependencyObj)
        {
            
            this.MobileAppService = mobileAppService;
            this.ProfileAppService = profileAppService;
            this.ThemeDatabaseServices = themeDatabaseServices;
            this.ImageService = imageService;

            this.ChangeProfilePhotoCommand = new AsyncCommand(this.ChangeProfilePhoto);

            this.GotoAboutCommand = new AsyncCommand(this.GotoAbout);
            this.GotoDiaryDetailedCommand = new AsyncCommand<object>(this.GotoDiaryDetailed);
            this.GotoNotificationDetailedCommand = new AsyncCommand<object>(this.GotoNotificationDetailed);
            this.GotoStudentDiaryCommand = new AsyncCommand<object>(this.GotoStudentDiary);
            this.GotoStudentGradesCommand = new AsyncCommand<object>(this.GotoStudentGrades);
            this.GotoStudentAbsencesCommand = new AsyncCommand<object>(this.GotoStudentAbsences);
            this.GotoDiaryDateCommand = new AsyncCommand<object>(this.GotoDiaryDate);

            // The collections exist before any loader runs, so the lock, Clear and Remove calls on
            // them never meet null.
            this.Notifications = new ObservableRangeCollection<NotificationsListItem>();
            this.Children = new ObservableRangeCollection<ParentStudentModel>();

            // Started without waiting, so the constructor returns before the theme is applied.
            // SetTheme reads ApplicationContext.LoginInfo.User.UserName, so login info must
            // already be set when this view model is built.
            AsyncRunner.Run(this.SetTheme());
        }

        /// <summary>
        /// The argument must be a boxed DateTime. Students open DiaryParentAndStudentView;
        /// teachers, parents and any other type open DiaryView, both with the same DiaryParameter.
        /// </summary>
        private async Task GotoDiaryDate(object args)
        {
            if (ApplicationContext.GetUserType() == UserType.Student)
            {
                await this.NavigationService.NavigateToAsync<DiaryParentAndStudentView>(new DiaryParameter(((DateTime)args))).ConfigureAwait(false);
            }
            else
            {
                await this.NavigationService.NavigateToAsync<DiaryView>(new DiaryParameter(((DateTime)args))).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// A null argument is ignored; anything else must be a NotificationsListItem, which is
        /// passed on to the detail page.
        /// </summary>
        private async Task GotoNotificationDetailed(object notification)
        {
            if (notification != null)
            {
                var item = (NotificationsListItem)notification;
                await this.NavigationService.NavigateToAsync<NotificationDetailedView>(new NotificationsParameter(item)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens the contact page from the flyout items.
        /// </summary>
        private async Task GotoAbout()
        {
            await this.NavigationService.NavigateToAsync<View.FlyoutItemsView.ContactView>().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs on every visit to the page. Being async void, its caller cannot wait for it. After
        /// the flags are set on the main thread, the loads are started with AsyncRunner.Run and the
        /// method returns while they are still running.
        /// </summary>
        public async override void OnNavigatedTo()
        {
            // The type is read once. The three flags below are mutually exclusive, so at most one
            // role-specific load starts; a type that is none of the three gets only the shared
            // data.
            var userType = ApplicationContext.GetUserType();
            bool IsTeacher = userType == UserType.Teacher;
            bool IsParent = userType == UserType.Parent;
            bool IsStudent = userType == UserType.Student;

            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                this.TeacherHoursIsVisible = IsTeacher;
                // Hides the diary cards until a teacher or student diary load starts; a parent's
                // dashboard keeps them hidden.
                this.CardViewIsVisible = false;
                this.IsChildrenListVisible = IsParent;
                NameFirstLetters = ApplicationContext.GetNameFirstLetters();
                UserName = ApplicationContext.GetUserName();

                return Task.CompletedTask;
            }).ConfigureAwait(false);



            // Shared data is loaded for every user type, alongside the role-specific load below.
            AsyncRunner.Run(LoadData());

            if (IsTeacher )
            {
                AsyncRunner.Run(LoadTeachersData());
            }

            if (IsParent )
            {
                AsyncRunner.Run(LoadParentData());
            }

            if ( IsStudent )
            {
                AsyncRunner.Run(LoadStudentData());
            }
        }

        /// <summary>
        /// All four tasks are started before anything is awaited, so their requests overlap.
        /// WhenAll finishes only after every one of them has ended, and rethrows if any of them
        /// throws.
        /// </summary>
        private async Task LoadData()
        {

            Task GetUserPhotoTask = GetUserPhoto();
            Task GetTenantInformationTask = GetTenantInformation();
            Task GetNotificationsTask = GetNotifications();
            Task GetUserInformationTask = GetUserInformation();


            //RUN AS PARALLEL
            await Task.WhenAll(GetUserPhotoTask, GetTenantInformationTask, GetNotificationsTask, GetUserInformationTask).ConfigureAwait(false);
        }

        #region Theme Services
        /// <summary>
        /// Chooses the resource theme from the stored record for the current user name.
        /// </summary>
        private async Task SetTheme()
        {
            var Res = Application.Current.Resources.MergedDictionaries;
            
            var themeFromDb = await this.ThemeDatabaseServices.GetThemeAsync(ApplicationContext.LoginInfo.User.UserName);

            if (themeFromDb != null)
            {
                // Only the exact string "BaseTheme" selects the base theme; any other stored
                // string selects the dark one, and a missing record falls back to the base theme.
                if (themeFromDb.ThemeString == "BaseTheme")
                    LoadTheme(Themes.BaseTheme);
                else
                    LoadTheme(Themes.DarkTheme);
            }
            else
                LoadTheme(Themes.BaseTheme);

        }
        #endregion Theme Services

        #region User Services

        /// <summary>
        /// Loads the stored profile picture, or falls back to the initials.
        /// </summary>
        private async Task GetUserPhoto()
        {
            // Reset first, so a previous navigation's fallback does not stay on while a valid
            // picture is being fetched.
            ShowNameFirstLetters = false;

            // The stored id must parse as a Guid. For example, a null or empty id fails to parse,
            // the initials are shown and no request is made.
            if (!Guid.TryParse(ApplicationContext.LoginInfo.User.ProfilePictureId, out Guid pictureId))
            {
                ShowNameFirstLetters = true;
                return;
            }

            await this.CallWithCallBackAsync(
              func: () => this.ProfileAppService.GetProfilePictureById(pictureId),
              successCallback: (result) =>
              {
                  // An empty or null base64 string means the user has no picture, so the initials
                  // are shown and Photo is left as it was.
                  if (!string.IsNullOrEmpty(result.ProfilePicture))
                  {
                      // Kept in the field so the Photo factory below can open a new stream over it
                      // whenever the image is read.
                      profilePictureBytes = Convert.FromBase64String(result.ProfilePicture);
                      Photo = ImageSource.FromStream(() => new MemoryStream(profilePictureBytes));
                      ShowNameFirstLetters = false;
                  }
                  else
                  {
                      ShowNameFirstLetters = true;
                      return Task.CompletedTask;
                  }

                  return Task.CompletedTask;
              }).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the choose-source popup with one command per source. The popup stays open while
        /// the photo is processed; SaveProfilePhoto closes it after a successful save.
        /// </summary>
        private async Task ChangeProfilePhoto()
        {
            var pickProfilePhotoCommand = new AsyncCommand(() => this.PickProfilePictureAsync());
            var takeProfilePhotoCommand = new AsyncCommand(() => this.TakeProfilePhotoAsync());

            await PopupNavigation.PushAsync(new ChoosePhotoSource(pickProfilePhotoCommand, takeProfilePhotoCommand), true).ConfigureAwait(false);
        }
        /// <summary>
        /// A null result means the user cancelled, and nothing changes. Any exception from picking,
        /// resizing or saving is written to the console and is not passed on.
        /// </summary>
        private async Task PickProfilePictureAsync()
        {
            try
            {
                var photo = await MediaPicker.PickPhotoAsync();
                if (photo == null)
                    return;

                var photoAsBytes = await this.ResizeImageAsync(photo);
                await this.SaveProfilePhoto(photoAsBytes, photo.FileName);
            }

            catch (Exception ex)
            {
                // Image picker probably blocked by privacy settings. See Info.plist and AndroidManifest.xml for necessary entries.
                Console.WriteLine($"PickPhotoAsync THREW: {ex.Message}");
            }

        }
        /// <summary>
        /// Decodes the file and scales it so that its larger side is at most 256 pixels, keeping
        /// the aspect ratio; for example, 1024×768 becomes 256×192. The true argument disposes the
        /// original image. The result is null when the stream cannot be decoded.
        /// </summary>
        private async Task<byte[]> ResizeImageAsync(FileResult photo)
        {
            byte[] photoAsBytes = null;
            // The using declaration keeps the file stream open until the method ends, after the
            // bytes have been produced.
            using var photoStream = await photo.OpenReadAsync();
            var originalImage = PlatformImage.FromStream(photoStream);
            if (originalImage != null)
            {
                var resizedImage = originalImage.Downsize(256, true);
                photoAsBytes = resizedImage.AsBytes();
            }
            return photoAsBytes;

        }
        /// <summary>
        /// Uploads the bytes while the busy indicator is shown. The screen photo and the cached
        /// bytes are updated only in the success callback, which runs only when UpdateProfilePhoto
        /// does not throw.
        /// </summary>
        private async Task SaveProfilePhoto(byte[] photoAsBytes, string fileName)
        {
            // Set only by the success callback; it decides below whether the popup should be
            // closed.
            bool photoSaved = false;
            await SetBusyAsync(async () => await CallWithCallBackAsync(
                func: async () => await UpdateProfilePhoto(photoAsBytes, fileName),
                successCallback: () =>
                {
                    Photo = ImageSource.FromStream(() => new MemoryStream(photoAsBytes));
                    CloneProfilePicture(photoAsBytes);
                    photoSaved = true;
                    return Task.CompletedTask;
                }
            ));
            // Closes the photo-source popup opened by ChangeProfilePhoto, once the loading popup
            // above it is gone.
            if (photoSaved)
                await this.NavigationService.ClosePopUpAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Sends the resized bytes as a multipart form with three parts: "file", "FileToken" and
        /// "FileName". The same token is then used to update the picture, and it is also saved
        /// locally as the new ProfilePictureId. Any exception is passed on, so a failure skips the
        /// caller's success callback.
        /// </summary>
        private async Task UpdateProfilePhoto(byte[] photoAsBytes, string fileName)
        {
            // A new Guid string is made for each upload. The same value goes into the form, into
            // the picture update and into the locally stored ProfilePictureId.
            var fileToken = Guid.NewGuid().ToString();
            try
            {
                using (var photoStream = new MemoryStream(photoAsBytes))
                {
                    var form = new MultipartFormDataContent();
                    // Streams the in-memory bytes with a 4096-byte buffer. The MemoryStream is
                    // disposed when the using block ends, after both server calls.
                    var image = new StreamContent(photoStream, 4096);

                    // Both filename and filename* carry the same name, so the server receives it
                    // in either form.
                    image.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "file",
                        FileName = fileName,
                        FileNameStar = fileName
                    };

                    form.Add(image);

                    // Flurl's string content keeps its text, so this token part and the file-name
                    // part can be read after they are added to the form.
                    var fileTokenPart = new CapturedStringContent(fileToken);
                    fileTokenPart.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "FileToken",
                    };
                    form.Add(fileTokenPart);

                    var filenamePart = new CapturedStringContent(fileName);
                    filenamePart.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "FileName",
                    };
                    form.Add(filenamePart);

         
                    // Upload picture
                    await this.ProfileAppService.UploadProfilePicture(form);

                    // Update picture Id
                    await this.ProfileAppService.UpdateProfilePicture(new UpdateProfilePictureInput
                    {
                        FileToken = fileToken
                    });

                    // The token is written locally only once the upload and the picture-id update
                    // have both succeeded.
                    ApplicationContext.LoginInfo.User.ProfilePictureId = fileToken;
                    await GenericDataDatabaseService.SaveLoginInformationAsync(ApplicationContext.LoginInfo);
                    ShowNameFirstLetters = false;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Replaces the cached bytes with a separate array, so the cache does not share its buffer
        /// with the caller's array.
        /// </summary>
        private void CloneProfilePicture(byte[] photoAsBytes)
        {
            profilePictureBytes = new byte[photoAsBytes.Length];
            photoAsBytes.CopyTo(profilePictureBytes, 0);
        }

        /// <summary>
        /// Same flow as picking, but from the camera, with a generated "photo_" plus Guid file name
        /// that has no extension. A null capture means cancelled; exceptions are caught and dropped
        /// without any message.
        /// </summary>
        private async Task TakeProfilePhotoAsync()
        {
            try
            {
                var photoSourceAnswer = await this.ImageService.CapturePhotoAsync().ConfigureAwait(false);

                if (photoSourceAnswer == null)
                {
                    return;
                }

                var photoAsBytes = await this.ResizeImageAsync(photoSourceAnswer);
                // Each shot gets a unique name, so two captures never send the same FileName.
                var filename = $"photo_{Guid.NewGuid().ToString()}";

                await this.SaveProfilePhoto(photoAsBytes, filename);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Returns Granted or Limited straight away without prompting. Any other status leads to a
        /// permission request, and the status from that request is returned.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPhotosPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Photos>();
            if (status == PermissionStatus.Granted || status == PermissionStatus.Limited)
                return status;

            status = await Permissions.RequestAsync<Permissions.Photos>();
            Permissions.ShouldShowRationale<Permissions.Photos>();

            return status;
        }
        #endregion User Services

        #region Teachers Services
        /// <summary>
        /// Starts the hours and diary requests side by side under one busy scope, which ends when
        /// both have finished.
        /// </summary>
        private async Task LoadTeachersData()
        {
            await SetBusyAsync(async () =>
            {
                Task tasksSetTeacher = GetTeacherTeachingHours();

                // TeacherId is stored as text in the login info and converted with
                // Convert.ToInt32, so it must hold a number.
                TeacherDashboardDiaryInput teacherDashboardDiaryInput = new TeacherDashboardDiaryInput
                {
                    TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                    AcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
                };
                Task tasksSetDiary = GetTeacherDiaryAsync(teacherDashboardDiaryInput);

                //RUN AS PARALLEL
                await Task.WhenAll(tasksSetDiary, tasksSetTeacher).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Loads the teacher's upcoming lessons into the eight day slots.
        /// </summary>
        private async Task GetTeacherDiaryAsync(TeacherDashboardDiaryInput teacherDashboardDiaryInput)
        {
            CardViewIsVisible = true;

            await this.CallWithCallBackAsync(
              func: async () => await this.MobileAppService.GetTeacherDashboardDiary(teacherDashboardDiaryInput),
              successCallback: async (result) =>
              {
                  // A null or empty result returns before the slots are touched, so whatever slots
                  // the previous load showed stay visible.
                  if (result == null)
                      return;

                  if (result.Items.Count == 0)
                      return;

                  await MainThreadHelper.ExecuteOnMainThread(() =>
                  {
                      // Every slot is hidden first, so a day with no lessons in this result does
                      // not keep a card from an earlier load.
                      DashboardCardItemModelTodayVisible = false;
                      DashboardCardItemModelAdd1DayVisible = false;
                      DashboardCardItemModelAdd2DayVisible = false;
                      DashboardCardItemModelAdd3DayVisible = false;
                      DashboardCardItemModelAdd4DayVisible = false;
                      DashboardCardItemModelAdd5DayVisible = false;
                      DashboardCardItemModelAdd6DayVisible = false;
                      DashboardCardItemModelAdd7DayVisible = false;


                      // Each item is checked against all eight days by its date only. For example,
                      // with today being the 10th, an item at 14:00 on the 12th matches AddDays(2)
                      // and fills slot two. An item dated before today or after the 17th matches
                      // nothing and is skipped. When two items share a date, the later one
                      // overwrites the slot.
                      foreach (var item in result.Items)
                      {
                          if (item.LessonDate.Date == DateTime.Today)
                          {
                              DashboardCardItemModelTodayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelTodayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelTodayVisible = true;
                          }
                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(1))
                          {
                              DashboardCardItemModelAdd1DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd1DayDiaries = MapDiarySource(item.Diaries,item.LessonDate.Date); 
                              DashboardCardItemModelAdd1DayVisible = true;
                          }


                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(2))
                          {
                              DashboardCardItemModelAdd2DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd2DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelAdd2DayVisible = true;
                          }

                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(3))
                          {
                              DashboardCardItemModelAdd3DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd3DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelAdd3DayVisible = true;
                          }

                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(4))
                          {
                              DashboardCardItemModelAdd4DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd4DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelAdd4DayVisible = true;
                          }

                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(5))
                          {
                              DashboardCardItemModelAdd5DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd5DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelAdd5DayVisible = true;
                          }

                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(6))
                          {
                              DashboardCardItemModelAdd6DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd6DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelAdd6DayVisible = true;
                          }

                          if (item.LessonDate.Date == DateTime.Today.Date.AddDays(7))
                          {
                              DashboardCardItemModelAdd7DayLessonDate = item.LessonDate.Date;
                              DashboardCardItemModelAdd7DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                              DashboardCardItemModelAdd7DayVisible = true;
                          }

                      }

                      // Sent through the default WeakReferenceMessenger after all slots are set,
                      // so any recipient registered for SendDashBoardScrollToZero reacts to the
                      // final state.
                      WeakReferenceMessenger.Default.Send(new SendDashBoardScrollToZero());

                      return Task.CompletedTask;

                  }).ConfigureAwait(false); 

              }
           ).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps each teacher diary item with TinyMapper and stamps it with the slot's date, because
        /// the slot date is what GotoDiaryDetailed passes on. An empty list gives an empty result;
        /// the list must not be null, since foreach over null throws.
        /// </summary>
        private IList<DiaryModel> MapDiarySource(IList<TeacherDiaryItem> diaries, DateTime date)
        {

            List<DiaryModel> diaryModels = new List<DiaryModel>();
            foreach (var diary in diaries)
            {
                DiaryModel diaryModel = TinyMapper.Map<DiaryModel>(diary);
                diaryModel.DiaryDate = date;
                diaryModels.Add(diaryModel);
            }

            return diaryModels;
        }

        /// <summary>
        /// Fetches the current month's total hours and formats the month name.
        /// </summary>
        private async Task GetTeacherTeachingHours()
        {

            await this.CallWithCallBackAsync(
             func: async () => await this.MobileAppService.GetTeacherCurrentMonthHours(new TeacherDashboardDiaryInput
             {
                 TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                 AcademicPeriodId = (int)ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
             }),
             successCallback: async (result) =>
             {
                 // The value is compared and stored as a string, and the login info is saved only
                 // when it changed, which avoids a database write on every visit.
                 if (ApplicationContext.LoginInfo.User.TeacherTotalHoursCurrentMonth != result.ToString())
                 {
                     ApplicationContext.LoginInfo.User.TeacherTotalHoursCurrentMonth = result.ToString();
                     await GenericDataDatabaseService.SaveLoginInformationAsync(ApplicationContext.LoginInfo);
                 }

                 TeachingHours = result.ToString();

                 // The language name "el" gives Greek month names; any other language gives the
                 // en-GB name, e.g. "March". DateTime.Now supplies the month, so it follows the
                 // device clock.
                 if (ApplicationContext.Configuration.Localization.CurrentLanguage.Name == "el")
                     MonthTeachingHours = DateTime.Now.ToString("MMMM", new System.Globalization.CultureInfo("el-GR"));
                 else
                     MonthTeachingHours = DateTime.Now.ToString("MMMM", new System.Globalization.CultureInfo("en-GB"));

                 return;
             }).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing unless the user is a teacher. The argument must be a DiaryModel, and its
        /// DiaryDate, set by MapDiarySource, is passed on with the true flag.
        /// </summary>
        private async Task GotoDiaryDetailed(object args)
        {
            if (ApplicationContext.GetUserType() != UserType.Teacher)
                return;

            var item = (DiaryModel)args;

            await this.NavigationService.NavigateToAsync<DiaryDetailedView>(new DiaryDetailedParameter(item , item.DiaryDate.Date , true)).ConfigureAwait(false);
        }
        #endregion Teachers Services

        #region Parents Services

        /// <summary>
        /// Wraps the students fetch in the busy indicator.
        /// </summary>
        private async Task LoadParentData()
        {
            await SetBusyAsync(async () =>
            {
                await this.FetchParentStudentsAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads a parent's students into Children. ParentId is converted from text with
        /// Convert.ToInt32, so it must hold a number.
        /// </summary>
        private async Task FetchParentStudentsAsync()
        {
            var parentStudentInput = new ParentStudentInput()
            {
                AcademicPeriodId = (int)ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
                ParentId = Convert.ToInt32(ApplicationContext.LoginInfo.User.ParentId)
            };
            await this.CallWithCallBackAsync(
                   func: async () => await this.MobileAppService.GetParentStudents(parentStudentInput),
                   successCallback: async (result) =>
                   {
                       // A null or empty result leaves Children and AppShared.Childrens as they
                       // were.
                       if (result == null)
                           return;

                       if (result.Items.Count == 0)
                           return;


                       await MainThreadHelper.ExecuteOnMainThread(() =>
                       {
                           // Clear and refill happen under one lock on the collection, so
                           // NotificationClosedAction-style removals or a second fill can't
                           // interleave with it.
                           lock (Children)
                           {
                               Children.Clear();

                               foreach (var parentStudentDto in result.Items)
                               {
                                   var parentStudentModel = TinyMapper.Map<ParentStudentModel>(parentStudentDto);

                                   // Each photo load starts in the background before the model is
                                   // added. The model is shown at once and gets its photo or
                                   // initials whenever that load finishes.
                                   AsyncRunner.Run(SetStudentImageSourceAsync(parentStudentModel));
                                   Children.Add(parentStudentModel);
                               }

                               // ToList makes a separate list, so later changes to Children do not
                               // reach AppShared.Childrens until the next fill.
                               AppShared.Childrens = Children.ToList();
                           }

                           return Task.CompletedTask;

                       }).ConfigureAwait(false);


                       
                   });
        }

        /// <summary>
        /// Gives a student model either a photo or initials. A model that already has a Photo is
        /// left alone.
        /// </summary>
        private async Task SetStudentImageSourceAsync(ParentStudentModel parentStudentModel)
        {
            if (parentStudentModel.Photo != null)
                return;

            if (parentStudentModel.StudentImageId == null)
            {
                // Takes the first character of each name; for example, "Xa" and "Yb" give "XY".
                // Both names must be non-empty, since Substring(0, 1) throws on an empty string.
                parentStudentModel.NameFirstLetters = parentStudentModel.StudentFirstName.Substring(0, 1) + parentStudentModel.StudentLastName.Substring(0, 1);
                return;
            }

            // Null here covers a failed call and an empty picture alike, and both fall back to
            // initials.
            byte[] profilePicture = await FetchProfilePictureOrNullAsync(parentStudentModel.StudentImageId.Value);
            if (profilePicture == null)
            {
                parentStudentModel.NameFirstLetters = parentStudentModel.StudentFirstName.Substring(0, 1) + parentStudentModel.StudentLastName.Substring(0, 1);
                return;
            }

            // The decoded array is captured by the factory, so each read of the image opens a new
            // stream over it.
            parentStudentModel.Photo = ImageSource.FromStream(() => new MemoryStream(profilePicture));
        }

        /// <summary>
        /// Returns the decoded picture bytes, or null when the call fails or the picture is empty.
        /// </summary>
        private async Task<byte[]> FetchProfilePictureOrNullAsync(Guid pictureId)
        {
            // Starts from an output with a null picture, so when the call fails and the callback
            // never runs, the check below returns null.
            GetProfilePictureOutput profilePictureNullable = new GetProfilePictureOutput(null);

            await this.CallWithCallBackAsync(
              func: async () => await this.ProfileAppService.GetProfilePictureById(pictureId),
              successCallback: (result) =>
              {
                  profilePictureNullable = result;
                  return Task.CompletedTask;
              }).ConfigureAwait(false);

            return string.IsNullOrEmpty(profilePictureNullable.ProfilePicture)
                ? null
                : Convert.FromBase64String(profilePictureNullable.ProfilePicture);
        }

        /// <summary>
        /// The argument must be a ParentStudentModel; the diary page receives it wrapped in a
        /// StudentParameter.
        /// </summary>
        private async Task GotoStudentDiary(object arg)
        {
            ParentStudentModel student = (ParentStudentModel)arg;

            await this.NavigationService.NavigateToAsync<DiaryParentAndStudentView>(new StudentParameter(student)).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pattern as GotoStudentDiary, opening the grades page.
        /// </summary>
        private async Task GotoStudentGrades(object arg)
        {
            ParentStudentModel student = (ParentStudentModel)arg;

            await this.NavigationService.NavigateToAsync<GradesParentAndStudentView>(new StudentParameter(student)).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pattern, opening the absences page.
        /// </summary>
        private async Task GotoStudentAbsences(object arg)
        {
            ParentStudentModel student = (ParentStudentModel)arg;

            await this.NavigationService.NavigateToAsync<AbsencesView>(new StudentParameter(student)).ConfigureAwait(false);
        }
        #endregion Parents Services

        #region Students Services

        /// <summary>
        /// Unlike the teacher load, these two steps run one after the other under a single busy
        /// scope: class and group first, then the diary.
        /// </summary>
        private async Task LoadStudentData()
        {
            await SetBusyAsync(async () =>
            {
                await GetStudentClassAndGroup();
                await this.GetStudentDiaryAsync();             

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the student's upcoming lessons into the eight day slots, following the same steps
        /// as the teacher version.
        /// </summary>
        private async Task GetStudentDiaryAsync()
        {
            CardViewIsVisible = true;

            // StudentId is stored as text and converted with Convert.ToInt32, so it must hold a
            // number.
            StudentDashboardDiaryInput studentDashboardDiaryInput = new StudentDashboardDiaryInput
            {
                AcademicPeriodId = (int)ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
                StudentId = Convert.ToInt32(ApplicationContext.LoginInfo.User.StudentId)
            };

            await this.CallWithCallBackAsync(
             func: async () => await this.MobileAppService.GetStudentDashboardDiary(studentDashboardDiaryInput),
             successCallback: async (result) =>
             {
                 await MainThreadHelper.ExecuteOnMainThread(() =>
                 {
                     // Here the null and empty checks run inside the main-thread lambda, but the
                     // effect is the same: the slots stay as they were.
                     if (result == null)
                         return Task.CompletedTask;

                     if (result.Items.Count == 0)
                         return Task.CompletedTask;


                     DashboardCardItemModelTodayVisible = false;
                     DashboardCardItemModelAdd1DayVisible = false;
                     DashboardCardItemModelAdd2DayVisible = false;
                     DashboardCardItemModelAdd3DayVisible = false;
                     DashboardCardItemModelAdd4DayVisible = false;
                     DashboardCardItemModelAdd5DayVisible = false;
                     DashboardCardItemModelAdd6DayVisible = false;
                     DashboardCardItemModelAdd7DayVisible = false;


                     // Same day matching as for teachers: by date only, from today to seven days
                     // ahead, with a later item on the same date overwriting the earlier one.
                     foreach (var item in result.Items)
                     {
                         if (item.LessonDate.Date == DateTime.Today)
                         {
                             DashboardCardItemModelTodayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelTodayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelTodayVisible = true;
                         }
                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(1))
                         {
                             DashboardCardItemModelAdd1DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd1DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelAdd1DayVisible = true;
                         }


                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(2))
                         {
                             DashboardCardItemModelAdd2DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd2DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelAdd2DayVisible = true;
                         }

                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(3))
                         {
                             DashboardCardItemModelAdd3DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd3DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelAdd3DayVisible = true;
                         }

                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(4))
                         {
                             DashboardCardItemModelAdd4DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd4DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelAdd4DayVisible = true;
                         }

                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(5))
                         {
                             DashboardCardItemModelAdd5DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd5DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelAdd5DayVisible = true;
                         }

                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(6))
                         {
                             DashboardCardItemModelAdd6DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd6DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date); 
                             DashboardCardItemModelAdd6DayVisible = true;
                         }

                         if (item.LessonDate.Date == DateTime.Today.Date.AddDays(7))
                         {
                             DashboardCardItemModelAdd7DayLessonDate = item.LessonDate.Date;
                             DashboardCardItemModelAdd7DayDiaries = MapDiarySource(item.Diaries, item.LessonDate.Date);
                             DashboardCardItemModelAdd7DayVisible = true;
                         }

                     }

                     WeakReferenceMessenger.Default.Send(new SendDashBoardScrollToZero());

                     return Task.CompletedTask;

                 }).ConfigureAwait(false); 

             }
           ).ConfigureAwait(false);
        }

        /// <summary>
        /// Overload for student diary items; the compiler picks it from the element type of
        /// item.Diaries. It maps and stamps the date exactly as the teacher overload does.
        /// </summary>
        private IList<DiaryModel> MapDiarySource(IList<StudentDiaryItem> diaries, DateTime date)
        {

            List<DiaryModel> diaryModels = new List<DiaryModel>();
            foreach (var diary in diaries)
            {
                DiaryModel diaryModel = TinyMapper.Map<DiaryModel>(diary);
                diaryModel.DiaryDate = date;
                diaryModels.Add(diaryModel);
            }

            return diaryModels;
        }

        private async Task GetStudentClassAndGroup()
        {
        }

        #endregion Students Services

        #region General Services
        /// <summary>
        /// Copies organization details into ApplicationContext, loads the logo and saves both the
        /// login and tenant records.
        /// </summary>
        private async Task GetTenantInformation()
        {
            await this.CallWithCallBackAsync(
                func: () => this.MobileAppService.GetOrganizationData(ApplicationContext.CurrentTenant.TenantId),
                successCallback: async (organizationDataDto) =>
                {
                    // A null result leaves everything as it was.
                    if (organizationDataDto == null)
                        return;

                    // Each field is copied only when it differs; the copies change the in-memory
                    // ApplicationContext objects only, until the saves at the end.
                    if (organizationDataDto.Name != ApplicationContext.CurrentTenant.OrganizationName)
                    {
                        ApplicationContext.CurrentTenant.OrganizationName = organizationDataDto.Name;
                    }
                    if (organizationDataDto.Phone != ApplicationContext.LoginInfo.Tenant.Phone)
                    {
                        ApplicationContext.LoginInfo.Tenant.Phone = organizationDataDto.Phone;
                    }
                    if (organizationDataDto.Email != ApplicationContext.LoginInfo.Tenant.Email)
                    {
                        ApplicationContext.LoginInfo.Tenant.Email = organizationDataDto.Email;
                    }
                    if (organizationDataDto.Address != ApplicationContext.LoginInfo.Tenant.Address)
                    {
                        ApplicationContext.LoginInfo.Tenant.Address = organizationDataDto.Address;
                    }
                    if (organizationDataDto.URL != ApplicationContext.LoginInfo.Tenant.URL)
                    {
                        ApplicationContext.LoginInfo.Tenant.URL = organizationDataDto.URL;
                    }
                    if (organizationDataDto.Terms != ApplicationContext.LoginInfo.Tenant.Terms)
                    {
                        ApplicationContext.LoginInfo.Tenant.Terms = organizationDataDto.Terms;
                    }
                    if (organizationDataDto.PrivacyPolicy != ApplicationContext.LoginInfo.Tenant.PrivacyPolicy)
                    {
                        ApplicationContext.LoginInfo.Tenant.PrivacyPolicy = organizationDataDto.PrivacyPolicy;
                    }

                    GetOrganizationPictureOutput result;

                    // When there is no LogoId the method returns here, before the saves below, so
                    // the field copies above are not written to the database in this call.
                    if (organizationDataDto.LogoId == null)
                        return;

                    result = null;
                    // Both branches fetch the logo. A changed id is stored first, then the new
                    // picture is requested; otherwise the stored id is used.
                    if (organizationDataDto.LogoId != ApplicationContext.LoginInfo.Tenant.LogoId)
                    {
                        ApplicationContext.LoginInfo.Tenant.LogoId = organizationDataDto.LogoId;
                        result = await this.MobileAppService.GetOrganizationPictureById(organizationDataDto.LogoId.Value);
                    }
                    else
                    {
                        result = await this.MobileAppService.GetOrganizationPictureById(ApplicationContext.LoginInfo.Tenant.LogoId.Value);
                    }

                    if (result == null)
                        return;

                    // Kept in ApplicationContext so the output is reachable from outside this view
                    // model.
                    ApplicationContext.Logo = result;

                    // Decoded once and captured by the stream factory below.
                    var logoBytes = Convert.FromBase64String(result.OrganizationPicture);

                    Logo = ImageSource.FromStream(() => new MemoryStream(logoBytes));

                    // Login info is saved first, then tenant info, only after a logo was loaded.
                    await this.GenericDataDatabaseService.SaveLoginInformationAsync(ApplicationContext.LoginInfo).ConfigureAwait(false);
                    await this.GenericDataDatabaseService.SaveTenantInfoAsync(ApplicationContext.CurrentTenant).ConfigureAwait(false);
                }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces the notification strip with the user's unread notifications.
        /// </summary>
        private async Task GetNotifications()
        {
            await this.CallWithCallBackAsync(
                func: () => this.MobileAppService.GetUserNotifications(ApplicationContext.LoginInfo.User.Id),
                successCallback: async (results) =>
                {
                    await MainThreadHelper.ExecuteOnMainThread(() =>
                    {
                        lock (Notifications)
                        {
                            Notifications.Clear();

                            // Only items with IsRead false are added; read ones from the server
                            // are skipped.
                            foreach (var item in results.Items.Where(w => w.IsRead == false))
                            {
                                Notifications.Add(new NotificationsListItem(item));
                            }


                            HasNotifications = Notifications.Any();
                        }

                        return Task.CompletedTask;
                    }).ConfigureAwait(false);
                }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Dismisses a notification from the strip: it is marked read on the server, then leaves
        /// the strip.
        /// </summary>
        public async Task NotificationClosedAction(NotificationsListItem notification)
        {
            // Null is ignored. The item is sent as read and not deleted, and it is removed from
            // the strip only in the success callback, so a failed call leaves it shown.
            if (notification == null)
                return;

            var setNotification = new SetNotificationInput() { UserId = ApplicationContext.LoginInfo.User.Id, NotificationId = notification.notificationsDto.Id, IsDeleted = false, IsRead = true };
            await this.CallWithCallBackAsync(() => this.MobileAppService.SetUserNotifications(setNotification), () =>
                MainThreadHelper.ExecuteOnMainThread(() =>
                {
                    lock (Notifications)
                    {
                        Notifications.Remove(notification);
                        HasNotifications = Notifications.Any();
                    }
                    return Task.CompletedTask;
                })).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the burger's menu popup (the one instance the dashboard also watches) unless it is
        /// already open.
        /// </summary>
        public async Task OpenFlyoutMenu()
        {
            // Contains compares against the instance resolved here, so the check only matches when
            // the service helper returns the same instance each time.
            var flyoutMenuView = ServiceHelper.GetService<FlyoutMenuView>();
            if (!PopupNavigation.PopupStack.Contains(flyoutMenuView))
                await PopupNavigation.PushAsync(flyoutMenuView, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes the stored user details from the server and saves them.
        /// </summary>
        private async Task GetUserInformation()
        {
            await this.CallWithCallBackAsync(
                func: async () => await this.MobileAppService.GetUserInfo(Convert.ToInt32(ApplicationContext.LoginInfo.User.Id)),
                successCallback: async (result) =>
                {
                    // The role is compared as the exact lowercase string "student"; any other
                    // value hides the class and group labels.
                    if (ApplicationContext.LoginInfo.User.Role == "student")
                    {
                        ClassAndGroupIsVisible = true; 
                        if (ApplicationContext.LoginInfo.User.Course != result.Course)
                        {
                            ApplicationContext.LoginInfo.User.Course = result.Course;
                        }

                        if (ApplicationContext.LoginInfo.User.EducationClassDirection != result.EducationClassDirection)
                        {
                            ApplicationContext.LoginInfo.User.EducationClassDirection = result.EducationClassDirection;
                        }
                        // The labels are set from the server values every time, even when the
                        // stored ones did not change.
                        ClassLabel = result.EducationClassDirection;
                        GroupLabel = result.Course;
                    }
                    else
                    {
                        ClassAndGroupIsVisible = false; 
                    }


                    // The academic period name and id are updated for every role. Later loads read
                    // CurrentAcademicPeriodId from here, so a refreshed id applies from the next
                    // navigation.
                    if (ApplicationContext.LoginInfo.User.CurrentAcademicPeriodName != result.CurrentAcademicPeriodName)
                    {
                        ApplicationContext.LoginInfo.User.CurrentAcademicPeriodName = result.CurrentAcademicPeriodName;
                    }

                    if (ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId != result.CurrentAcademicPeriodId)
                    {
                        ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId = result.CurrentAcademicPeriodId;
                    }

                    // Both records are saved after every successful call, even when nothing
                    // changed.
                    await GenericDataDatabaseService.SaveLoginInformationAsync(ApplicationContext.LoginInfo).ConfigureAwait(false);
                    await GenericDataDatabaseService.SaveTenantInfoAsync(ApplicationContext.CurrentTenant).ConfigureAwait(false);
                }
            ).ConfigureAwait(false);
        }
        #endregion General Services


    }
}
