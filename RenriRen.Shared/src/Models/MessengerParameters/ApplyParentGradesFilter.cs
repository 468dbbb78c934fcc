/*
 * Message payload with the chosen academic period and grade period, each as id and title, plus
 * lesson and evaluation ids and a reload flag.
 */
namespace RenriRen.Shared.Models.MessengerParameters;
public class ApplyParentGradesFilter
{
    public int selectedAcademicPeriodId { get; set; }
    public string selectedAcademicPeriodTitle { get; set; }
    public int selectedGradePeriodId { get; set; }
    public string selectedGradePeriodTitle { get; set; }
    public int selectedLessonId { get; set; }
    public int selectedEvaluationId { get; set; }
    public bool refreshData { get; set; }
}
