/*
 * Carries a single phone number string as the input of a send request.
 */
namespace RenriRen.Shared.Dtos.Profile;

public class SendVerificationSmsInputDto
{
    public string PhoneNumber { get; set; }
}
