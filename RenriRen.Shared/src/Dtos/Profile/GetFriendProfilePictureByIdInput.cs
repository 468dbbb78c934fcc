/*
 * Input naming an optional picture id, a user id and an optional tenant id.
 */
namespace RenriRen.Shared.Dtos.Profile;


public class GetFriendProfilePictureByIdInput
{
    public Guid? ProfilePictureId { get; set; }
    public long UserId { get; set; }
    public int? TenantId { get; set; }
}
