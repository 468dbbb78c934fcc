/*
 * Message payload carrying the chosen student, academic period, lesson and absence type ids, the
 * period title, and whether to reload data.
 */
namespace RenriRen.Shared.Models.MessengerParameters;
public class ApplyAbsencesFilter
{
    public int studentId { get; set; }
    public int selectedAcademicPeriodId { get; set; }
    public string selectedAcademicPeriodTitle { get; set; }
    public int selectedLessonId { get; set; }
    public int selectedAbsencesTypeId { get; set; }
    public bool refreshData { get; set; }
}
