using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Styles;

namespace RenriRen.Shared;

/// <summary>
/// State and hooks that the app project hands to the shared code, and the little state the shared
/// pages share.
/// </summary>
public static class AppShared
{
    public static string AppName { get; set; }

    public static Func<Themes, Task> SetThemeFunc { get; set; }

    public static Func<Exception, Task> TrackException { get; set; }

    public static bool LoadingPageRunning { get; set; }

    public static Func<bool> RestartApp { get; set; }

    /// <summary>The signed-in parent's children; null for other users and after sign-out.</summary>
    public static List<ParentStudentModel> Childrens { get; set; }

    /// <summary>Set by a page that saved, so the page it returns to shows the saved message.</summary>
    public static bool ShowSuccessMessageOnSaved { get; set; }
}
