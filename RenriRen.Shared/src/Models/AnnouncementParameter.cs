/*
 * Wraps one AnnouncementsModel in an immutable positional record implementing IParameters.
 */
using RenriRen.Shared.Models.Users;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record AnnouncementParameter(AnnouncementsModel announcementsModel) : IParameters
{
}
