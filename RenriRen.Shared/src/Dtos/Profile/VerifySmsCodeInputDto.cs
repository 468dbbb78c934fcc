/*
 * Pairs a code string with a phone number string as one verification input.
 */
namespace RenriRen.Shared.Dtos.Profile;


public class VerifySmsCodeInputDto
{
    public string Code { get; set; }
    public string PhoneNumber { get; set; }
}
