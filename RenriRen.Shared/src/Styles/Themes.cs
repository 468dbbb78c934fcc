/*
 * Names the two theme choices: a base theme and a dark theme.
 */
namespace RenriRen.Shared.Styles;

public enum Themes
{
    BaseTheme,
    DarkTheme
}
