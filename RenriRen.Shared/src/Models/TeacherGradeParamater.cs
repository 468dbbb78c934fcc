/*
 * Wraps one TeacherGradeModel in an immutable positional record implementing IParameters.
 */
using RenriRen.Shared.Models.Users;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record TeacherGradeParamater(TeacherGradeModel teacherGradeModel) : IParameters
{
}
