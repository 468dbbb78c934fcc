/*
 * Output carrying one string, the URL of a QR code setup image.
 */
namespace RenriRen.Shared.Dtos.Profile;


public class UpdateGoogleAuthenticatorKeyOutput
{
    public string QrCodeSetupImageUrl { get; set; }
}
