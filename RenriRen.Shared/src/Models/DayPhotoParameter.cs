/*
 * Immutable record carrying a user id and a date, usable wherever IParameters is expected.
 */
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;
public record DayPhotoParameter(string UserId, DateTime Date) : IParameters
{

}
