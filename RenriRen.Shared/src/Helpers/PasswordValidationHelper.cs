using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;

namespace RenriRen.Shared.Helpers;

/// <summary>
/// The password rules of PasswordValidationType: one row per rule for the create and change password
/// pages, green with a check icon when met and red with a cross icon when not.
/// </summary>
public static class PasswordValidationHelper
{
    const string ValidIcon = "password_valid_icon";
    const string InvalidIcon = "password_invalid_icon";
    static readonly Color ValidColor = Color.FromArgb("#A2D22C");
    static readonly Color InvalidColor = Color.FromArgb("#E86262");

    /// <summary>
    /// Every rule, unmet; each text is the localized rule name.
    /// </summary>
    public static IEnumerable<PasswordValidation> GetPasswordValidations()
    {
        return Enum.GetValues<PasswordValidationType>().Select(type => new PasswordValidation
        {
            Type = type,
            Text = LocalizeText.GetLocalize(type.ToString()),
            Icon = InvalidIcon,
            Color = InvalidColor
        });
    }

    public static bool IsValidPassword(string password)
    {
        return Enum.GetValues<PasswordValidationType>().All(type => IsMet(type, password));
    }

    /// <summary>
    /// Returns a new row for every given row, with icon and colour set for the password.
    /// </summary>
    public static List<PasswordValidation> UpdateHelpBorder(string password, List<PasswordValidation> passwordValidations)
    {
        return passwordValidations.Select(item =>
        {
            var isMet = IsMet(item.Type, password);
            return new PasswordValidation
            {
                Type = item.Type,
                Text = item.Text,
                Icon = isMet ? ValidIcon : InvalidIcon,
                Color = isMet ? ValidColor : InvalidColor
            };
        }).ToList();
    }

    static bool IsMet(PasswordValidationType type, string password)
    {
        password ??= string.Empty;
        return type switch
        {
            PasswordValidationType.IncludeAtLeastOneLowercaseCharacter => password.Any(char.IsLower),
            PasswordValidationType.IncludeAtLeastOneUppercaseCharacter => password.Any(char.IsUpper),
            PasswordValidationType.IncludeAtLeastOneNumber => password.Any(char.IsDigit),
            PasswordValidationType.IncludeAtLeastOneSymbol => password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)),
            PasswordValidationType.BeAtLeastSevenCharactersLong => password.Length >= 7,
            _ => false
        };
    }
}
