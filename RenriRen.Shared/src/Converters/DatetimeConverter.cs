/*
 * Declares a class that has no members and no behavior.
 */
namespace RenriRen.Shared.Converters;

public class DatetimeConverter
{
}
