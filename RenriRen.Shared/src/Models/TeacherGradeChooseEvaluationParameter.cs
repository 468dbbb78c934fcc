/*
 * Bundles grade filters with the selected grade period, course and lesson identifiers as one
 * record.
 */
using RenriRen.Shared.Dtos;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record TeacherGradeChooseEvaluationParameter(
    TeacherGradeFiltersDto TeacherGradeFiltersDto,
    int SelectedGradePeriod,
    int SelectedCourseId,
    int SelectedLessonId) : IParameters
{
}
