/*
 * Pairs TeacherGradeFiltersDto with the selected grade period in one IParameters record.
 */
using RenriRen.Shared.Dtos;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record TeacherGradeChooseGroupAndLessonParameter(
    TeacherGradeFiltersDto TeacherGradeFiltersDto, 
    int SelectedGradePeriod) : IParameters
{
}
