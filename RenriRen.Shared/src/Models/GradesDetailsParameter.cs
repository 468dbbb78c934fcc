/*
 * Immutable record wrapping one StudentGradeModel, usable wherever IParameters is expected.
 */
#nullable disable
using RenriRen.Shared.Models.Users;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;
public record GradesDetailsParameter(StudentGradeModel StudentGradeModel) : IParameters
{

}
