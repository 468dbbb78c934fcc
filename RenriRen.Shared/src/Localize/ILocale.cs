/*
 * Reads and sets the app culture; UserConfigurationManager falls back to GetCurrentCultureInfo.
 */
using System.Globalization;

namespace RenriRen.Shared.Localize;

public interface ILocale
{
    CultureInfo GetCurrentCultureInfo();

    void SetLocale(CultureInfo ci);
}
