/*
 * Immutable record carrying only a date, usable wherever IParameters is expected.
 */
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;
public record DiaryParameter(DateTime Date) : IParameters
{

}
