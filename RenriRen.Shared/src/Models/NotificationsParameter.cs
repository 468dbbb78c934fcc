/*
 * Wraps one NotificationsListItem in an immutable positional record implementing IParameters.
 */
using RenriRen.Shared.Models.Notifications;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record NotificationsParameter(NotificationsListItem notificationsModel) : IParameters
{
}
