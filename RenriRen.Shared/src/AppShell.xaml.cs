/*
 * Builds the app's main shell and keeps its tabs in step with the signed-in user's role. The
 * constructor adds one Tab per page to tabBar and configures the custom tabBarView. Role-specific
 * tabs and bar items are hidden using the user type read from IApplicationContext. A change on the
 * custom bar navigates to the tab whose route is the chosen PageType name. After each navigation
 * the bar is hidden on detail and account pages. When navigation leaves LoginView, tab and bar
 * visibility is recomputed, because the tabs themselves are created only once, in the constructor.
 */
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;
using RenriRen.Shared.Area.Dashboard.View;
using RenriRen.Shared.Area.Dashboard.ViewModel;
using RenriRen.Shared.Area.Notifications.View;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.Teacher.View;
using SimpleToolkit.SimpleShell;
using RenriRen.Shared.Controls;
using RDC.Maui.Common;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using RDC.Maui.Common.BaseUI;
using RDC.Maui.Common.BootStrap;
using ChangePasswordView = RenriRen.Shared.Area.Authentication.View.ChangePasswordView;

namespace RenriRen.Shared;

public partial class AppShell : SimpleShell, RDC.Maui.Common.BaseUI.IView, ISingletonAsSelf
{
    /// <summary>
    /// Set at the end of the constructor and used by the static handlers; it is null until then,
    /// which AppShellNavigated checks for.
    /// </summary>
    static TabBarView currentTabbarview;
    /// <summary>
    /// Static so that the static RefreshTabAndPages can read the user type; each constructed
    /// AppShell overwrites it.
    /// </summary>
    static IApplicationContext ApplicationContext;
    public AppShell(AppShellViewModel appShellViewModel,
        IApplicationContext applicationContext,
        DashboardView dashboardView,
        DiaryView diaryView,
        DiaryParentAndStudentView diaryParentAndStudentView,
        GradesView gradesView,
        GradesParentAndStudentView gradesParentAndStudentView,
        GroupsView groupsView,
        AbsencesView absencesView,
        NotificationsView notificationsView)
    {
        BindingContext = appShellViewModel;
        ApplicationContext = applicationContext;

        // Creates the named XAML elements tabBar and tabBarView, so it must run before any AddTab
        // call or bar setting below.
        InitializeComponent();


        // Read once here. A Teacher gets Diary, Grades and Groups. A Parent or Student gets the
        // ParentAndStudent diary and grades plus Absences. Dashboard and Notifications are shown
        // to everyone. For example, a Student sees five of the eight tabs.
        var userType =ApplicationContext.GetUserType();


        // All eight tabs are added whatever the role; hidden ones stay in tabBar so
        // RefreshTabAndPages can show them later by matching their route.
        AddTab(dashboardView, PageType.DashboardTabView);
        AddTab(diaryView, PageType.DiaryTabView, userType.Equals(UserType.Teacher));
        AddTab(diaryParentAndStudentView, PageType.DiaryParentAndStudentTabView, userType.Equals(UserType.Parent) || userType.Equals(UserType.Student));

        AddTab(gradesView, PageType.GradesView, userType.Equals(UserType.Teacher));
        AddTab(gradesParentAndStudentView, PageType.GradesParentAndStudentTabView, userType.Equals(UserType.Parent) || userType.Equals(UserType.Student));

        AddTab(groupsView, PageType.GroupsTabView, userType.Equals(UserType.Teacher));
        AddTab(absencesView, PageType.AbsencesTabView, userType.Equals(UserType.Parent) || userType.Equals(UserType.Student));

        AddTab(notificationsView, PageType.NotificationTabView);

        // The custom bar has its own visibility flag per item that must mirror the matching Tab's
        // IsVisible; Dashboard and Notifications have no flag set here.
        tabBarView.DashboardLabel = LocalizeText.GetLocalize("Dashboard");
        tabBarView.DashboardIcon = "dashboard_icon";

        tabBarView.DiaryLabel = LocalizeText.GetLocalize("Calendar");
        tabBarView.DiaryIcon = "calendar_icon";
        tabBarView.DiaryVisible = userType.Equals(UserType.Teacher);

        tabBarView.DiaryParentAndStudentLabel = LocalizeText.GetLocalize("Calendar");
        tabBarView.DiaryParentAndStudentIcon = "calendar_icon";
        tabBarView.DiaryParentAndStudentVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);

        tabBarView.GradesLabel = LocalizeText.GetLocalize("Grades");
        tabBarView.GradesIcon = "grades_icon";
        tabBarView.GradesVisible = userType.Equals(UserType.Teacher);

        tabBarView.GradesParentAndStudentLabel = LocalizeText.GetLocalize("Grades");
        tabBarView.GradesParentAndStudentIcon = "grades_icon";
        tabBarView.GradesParentAndStudentVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);

        tabBarView.GroupsLabel = LocalizeText.GetLocalize("Groups");
        tabBarView.GroupsIcon = "groups_icon";
        tabBarView.GroupsVisible = userType.Equals(UserType.Teacher);

        tabBarView.AbsencesLabel = LocalizeText.GetLocalize("Absences");
        tabBarView.AbsencesIcon = "absences_icon";
        tabBarView.AbsencesVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);


        tabBarView.NotificationsLabel = LocalizeText.GetLocalize("Notifications");
        tabBarView.NotificationsIcon = "notifications_icon";

        // Registers the global routes for detail pages, so GoToAsync with a page name such as
        // nameof(NotesView) can create that page.
        RegisterRoutes();
        // AppShellNavigating is static and gets the shell through sender; AppShellNavigated reads
        // only the static bar field.
        Navigating += AppShellNavigating;
        Navigated += AppShellNavigated;

        currentTabbarview = tabBarView;

    }


    /// <summary>
    /// Route and Title are both the PageType name. TabBarViewCurrentPageChanged and
    /// RefreshTabAndPages find tabs by this exact string.
    /// </summary>
    void AddTab(BaseContentPage page, PageType pageEnum, bool isVisible = true)
    {
        var tab = new Tab() { Route = pageEnum.ToString(), Title = pageEnum.ToString(), IsVisible = isVisible };
        tab.Items.Add(new ShellContent() { Content = page });
        tabBar.Items.Add(tab);
    }

    void TabBarViewCurrentPageChanged(object sender, TabBarEventArgs e)
    {
        // An absolute route built from the chosen page. For example, GroupsTabView gives
        // "///GroupsTabView", which is the Route that AddTab gave that tab.
        Shell.Current.GoToAsync("///" + e.CurrentPage.ToString());
         
    }

    /// <summary>
    /// Runs before navigation completes, so CurrentPage is still the page being left. Only leaving
    /// LoginView, as after a sign-in, triggers a refresh, since the user type may have changed.
    /// </summary>
    static void AppShellNavigating(object sender, ShellNavigatingEventArgs e)
    {
        var appShell = sender as AppShell;

        if (appShell.CurrentPage is LoginView)
        {
            RefreshTabAndPages(appShell);
        }
    }

    /// <summary>
    /// Hides the bar when the new location contains any listed page name as a substring. For
    /// example, "//DashboardTabView/NotificationDetailedView" hides it, while "//GroupsTabView"
    /// keeps it shown. Registered routes not in the list, such as NotesView, leave the bar visible.
    /// </summary>
    void AppShellNavigated(object sender, ShellNavigatedEventArgs e)
    {
        // Guards against a navigation event arriving before the constructor has stored the bar.
        if (currentTabbarview != null)
        {
            // check whether the bar stays visible
            var tabBarVisible = !e.Current.Location.OriginalString.Contains("LoginView")
                                      && !e.Current.Location.OriginalString.Contains("RegisterView")
                                      && !e.Current.Location.OriginalString.Contains("CreatePasswordView")
                                      && !e.Current.Location.OriginalString.Contains("ChangePasswordView")
                                      && !e.Current.Location.OriginalString.Contains("TeacherGradesFilterView")
                                      && !e.Current.Location.OriginalString.Contains("TeacherGradesDetailsView")
                                      && !e.Current.Location.OriginalString.Contains("TeacherGradesChooseAcademicPeriodView")
                                      && !e.Current.Location.OriginalString.Contains("TeacherGradeChooseGradePeriodView")
                                      && !e.Current.Location.OriginalString.Contains("GroupStudentsView")
                                      && !e.Current.Location.OriginalString.Contains("NotificationDetailedView")
                                      && !e.Current.Location.OriginalString.Contains("DiaryDetailedView")
                                      && !e.Current.Location.OriginalString.Contains("AbsencesFilterView")
                                      && !e.Current.Location.OriginalString.Contains("GradesDetailsParentAndStudentView")
                                      && !e.Current.Location.OriginalString.Contains("DayPhotosView")
                                      && !e.Current.Location.OriginalString.Contains("AnnouncementDetailView")
                                      && !e.Current.Location.OriginalString.Contains("ContactView")
                                      && !e.Current.Location.OriginalString.Contains("NewsAndAnnouncementsView")
                                      && !e.Current.Location.OriginalString.Contains("PrivacyPolicyView")
                                      && !e.Current.Location.OriginalString.Contains("SelectLanguageView")
                                      && !e.Current.Location.OriginalString.Contains("SelectThemeView")
                                      && !e.Current.Location.OriginalString.Contains("TermsAndConditionsView")
                                       ;

            currentTabbarview.IsVisible = tabBarVisible;
        }


    }
    /// <summary>
    /// Each route name is the page type's name via nameof; the substring checks in
    /// AppShellNavigated depend on these same names.
    /// </summary>
    static void RegisterRoutes()
    {
        Routing.RegisterRoute(nameof(LoginView), typeof(LoginView));
        Routing.RegisterRoute(nameof(RegisterView), typeof(RegisterView));
        Routing.RegisterRoute(nameof(CreatePasswordView), typeof(CreatePasswordView));
        Routing.RegisterRoute(nameof(NewsAndAnnouncementsView), typeof(NewsAndAnnouncementsView));
        Routing.RegisterRoute(nameof(AnnouncementDetailView), typeof(AnnouncementDetailView));
        Routing.RegisterRoute(nameof(ChangePasswordView), typeof(ChangePasswordView));
        Routing.RegisterRoute(nameof(SelectLanguageView), typeof(SelectLanguageView));
        Routing.RegisterRoute(nameof(SelectThemeView), typeof(SelectThemeView));

        Routing.RegisterRoute(nameof(TermsAndConditionsView), typeof(TermsAndConditionsView));
        Routing.RegisterRoute(nameof(PrivacyPolicyView), typeof(PrivacyPolicyView));
        Routing.RegisterRoute(nameof(ContactView), typeof(ContactView));

        Routing.RegisterRoute(nameof(DiaryView), typeof(DiaryView));

        Routing.RegisterRoute(nameof(GradesView), typeof(GradesView));
        Routing.RegisterRoute(nameof(TeacherGradesFilterView), typeof(TeacherGradesFilterView));
        Routing.RegisterRoute(nameof(TeacherGradesDetailsView), typeof(TeacherGradesDetailsView));
        Routing.RegisterRoute(nameof(TeacherGradesChooseAcademicPeriodView), typeof(TeacherGradesChooseAcademicPeriodView));
        Routing.RegisterRoute(nameof(TeacherGradeChooseGradePeriodView), typeof(TeacherGradeChooseGradePeriodView));
        Routing.RegisterRoute(nameof(TeacherGradeChooseGroupAndLessonView), typeof(TeacherGradeChooseGroupAndLessonView));
        Routing.RegisterRoute(nameof(TeacherGradesChooseEvaluationTypeView), typeof(TeacherGradesChooseEvaluationTypeView));
        Routing.RegisterRoute(nameof(TeacherGradesInsertNewGradeView), typeof(TeacherGradesInsertNewGradeView));

        Routing.RegisterRoute(nameof(GroupsView), typeof(GroupsView));
        Routing.RegisterRoute(nameof(GroupStudentsView), typeof(GroupStudentsView));
        Routing.RegisterRoute(nameof(GroupSelectedStudentGradesView), typeof(GroupSelectedStudentGradesView));

        Routing.RegisterRoute(nameof(NotificationsView), typeof(NotificationsView));
        Routing.RegisterRoute(nameof(NotificationDetailedView), typeof(NotificationDetailedView));

        Routing.RegisterRoute(nameof(NotesView), typeof(NotesView));
        Routing.RegisterRoute(nameof(DiaryDetailedView), typeof(DiaryDetailedView));

        Routing.RegisterRoute(nameof(AbsencesView), typeof(AbsencesView));
        Routing.RegisterRoute(nameof(AbsencesFilterView), typeof(AbsencesFilterView));
        Routing.RegisterRoute(nameof(GradesDetailsParentAndStudentView), typeof(GradesDetailsParentAndStudentView));
        Routing.RegisterRoute(nameof(DayPhotosView), typeof(DayPhotosView));
    }
    /// <summary>
    /// Recomputes role-based visibility for both the custom bar and the shell tabs. Dashboard and
    /// Notifications match neither branch below and keep their state. For example, after a Parent
    /// signs out and a Teacher signs in, Diary, Grades and Groups become visible. The
    /// ParentAndStudent diary and grades and Absences become hidden.
    /// </summary>
    static void RefreshTabAndPages(AppShell appShell)
    {
        // The visibility changes touch UI elements, so they are marshalled to the main thread.
        MainThreadHelper.ExecuteOnMainThread(() =>
        {

            // The user type is read again here, not reused from the constructor, so the current
            // session's role is applied.
            var userType = ApplicationContext.GetUserType();


            currentTabbarview.DiaryParentAndStudentVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);
            currentTabbarview.DiaryVisible = userType.Equals(UserType.Teacher);

            currentTabbarview.GradesParentAndStudentVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);
            currentTabbarview.GradesVisible = userType.Equals(UserType.Teacher);


            currentTabbarview.AbsencesVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);
            currentTabbarview.GroupsVisible = userType.Equals(UserType.Teacher);

            // Tabs are matched by the Route string that AddTab set from the PageType name.
            foreach (var item in appShell.tabBar.Items)
            {
                if (item.Route == PageType.DiaryTabView.ToString()
                    || item.Route == PageType.GradesView.ToString()
                    || item.Route == PageType.GroupsTabView.ToString())
                {
                    item.IsVisible = userType.Equals(UserType.Teacher);
                    continue;
                }

                if (item.Route == PageType.DiaryParentAndStudentTabView.ToString()
                    || item.Route == PageType.GradesParentAndStudentTabView.ToString()
                    || item.Route == PageType.AbsencesTabView.ToString())
                {
                    item.IsVisible = userType.Equals(UserType.Parent) || userType.Equals(UserType.Student);
                    continue;
                }

            }

            // The work is synchronous; a completed task is returned to fit the helper's delegate.
            return Task.CompletedTask;
        });

    }
}
