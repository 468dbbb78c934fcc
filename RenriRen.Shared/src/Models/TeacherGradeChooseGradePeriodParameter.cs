/*
 * Wraps TeacherGradeFiltersDto alone, with no selection yet, as an IParameters record.
 */
using RenriRen.Shared.Dtos;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record TeacherGradeChooseGradePeriodParameter(TeacherGradeFiltersDto TeacherGradeFiltersDto) : IParameters
{
}
