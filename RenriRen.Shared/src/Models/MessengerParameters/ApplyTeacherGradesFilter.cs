/*
 * Message payload of selected filter ids; unlike the parent variant it carries no titles or reload
 * flag.
 */
namespace RenriRen.Shared.Models.MessengerParameters;
public class ApplyTeacherGradesFilter
{
    public int selectedAcademicPeriodId { get; set; }
    public int selectedGradePeriodId { get; set; }
    public int selectedLessonId { get; set; }
    public int selectedEvaluationId { get; set; }
}
