/*
 * Wraps one PasswordComplexitySetting value as the whole content of an output.
 */
namespace RenriRen.Shared.Dtos.Profile;

public class GetPasswordComplexitySettingOutput
{
    public PasswordComplexitySetting Setting { get; set; }
}
