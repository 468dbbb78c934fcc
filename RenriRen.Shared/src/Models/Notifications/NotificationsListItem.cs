/*
 * Wraps a NotificationDto for list display and exposes its date, title, body and read state as
 * properties recomputed from the DTO on each read.
 */
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Models.Notifications;
public class NotificationsListItem
{
    public NotificationDto notificationsDto { get; set; }

    /// <summary>
    /// HH gives 24-hour time, so a 2:07 PM notification reads as its date, a bar, then 14:07.
    /// </summary>
    public string NotificationDateTime => notificationsDto.NotificationDate.ToString("dd.MM.yyyy | HH:mm");
    public string NotificationDate => notificationsDto.NotificationDate.ToString("dd.MM.yyyy");
    public string Title => notificationsDto.Title;
    public string Body => notificationsDto.Body;

    public bool IsRead => notificationsDto.IsRead;
    public bool IsNotRead => !notificationsDto.IsRead;

    /// <summary>
    /// Every property reads through notificationsDto, so a null argument makes each later read
    /// throw.
    /// </summary>
    public NotificationsListItem(NotificationDto notificationDto)
    {
        this.notificationsDto = notificationDto;
    }
}
