namespace RenriRen.Shared.Models;

/// <summary>
/// Each value names one rule. Values start at 1 and are not bit flags, so one value cannot combine
/// several rules.
/// </summary>
public enum PasswordValidationType
{
    /// <summary>
    /// Password has to contain at least one lowercase character.
    /// </summary>
    IncludeAtLeastOneLowercaseCharacter = 1,

    /// <summary>
    /// Password has to contain at least one uppercase character.
    /// </summary>
    IncludeAtLeastOneUppercaseCharacter = 2,

    /// <summary>
    /// Password has to contain at least one number.
    /// </summary>
    IncludeAtLeastOneNumber = 3,

    /// <summary>
    /// Password has to contain at least one symbol.
    /// </summary>
    IncludeAtLeastOneSymbol = 4,

    /// <summary>
    /// Password length should be equal or greater than 7.
    /// </summary>
    BeAtLeastSevenCharactersLong = 5
}
