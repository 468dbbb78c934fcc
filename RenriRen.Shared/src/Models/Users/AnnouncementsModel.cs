/*
 * Wraps an AnnouncementsDto privately and exposes its date, title and body read-only; a null DTO
 * makes each read throw.
 */
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Models.Users;
public class AnnouncementsModel
{
    AnnouncementsDto Announcement { get; set; }

    public DateTime CreatedDate => Announcement.CreatedDate;
    public string Title => Announcement.Title;
    public string Body => Announcement.Body;

    public AnnouncementsModel(AnnouncementsDto announcement)
    {
        Announcement = announcement;
    }
}
