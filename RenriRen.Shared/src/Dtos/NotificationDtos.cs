namespace RenriRen.Shared.Dtos;

public class NotificationDto
{
    public long Id { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public DateTime NotificationDate { get; set; }
    public bool IsRead { get; set; }
}

/// <summary>
/// Marks one notification of the user as read, or deletes it.
/// </summary>
public class SetNotificationInput
{
    public long UserId { get; set; }
    public long NotificationId { get; set; }
    public bool IsDeleted { get; set; }
    public bool IsRead { get; set; }
}

/// <summary>
/// This device's push registration; IsLoggedIn false marks it signed out.
/// </summary>
public class EntityPushNotificationRegistration
{
    public string DeviceId { get; set; }
    public string DevicePlatform { get; set; }
    public bool IsLoggedIn { get; set; }
    public DateTime RegistrationCreate { get; set; }
    public DateTime RegistrationUpdate { get; set; }
    public string Token { get; set; }
    public long UserId { get; set; }
}
