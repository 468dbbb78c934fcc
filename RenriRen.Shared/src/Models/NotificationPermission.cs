using Microsoft.Maui.ApplicationModel;

namespace RenriRen.Shared.Models;

#if ANDROID

public class NotificationPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePlatformPermission
{
    /// <summary>
    /// POST_NOTIFICATIONS is a runtime permission on Android 13 and later, so it is marked
    /// isRuntime and must be requested from the user. global:: makes the Android namespace resolve
    /// from the root.
    /// </summary>
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new List<(string androidPermission, bool isRuntime)>
        {
            (global::Android.Manifest.Permission.PostNotifications, true),
        }.ToArray();
}
#endif
