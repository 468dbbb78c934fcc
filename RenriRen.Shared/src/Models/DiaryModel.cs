/*
 * Holds one lesson's diary entry and derives from it what a lesson view should show. The computed
 * properties re-read the raw fields on every access. Changing LessonState, HasLive,
 * CanShowLiveButton or the role flags therefore changes IsInProgress, IsLive and the action and
 * button flags at once. IsLiveVisible depends on PrepareLiveUrl producing a link and on the
 * current clock.
 */
using System.Globalization;
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Models;

public class DiaryModel
{
    public int DiaryId { get; set; }

    public string LessonName { get; set; }

    public string LessonType { get; set; }

    public DiaryState LessonState { get; set; }

    public string LessonStart { get; set; }

    public string LessonEnd { get; set; }

    public string ClassRoom { get; set; }

    public string LiveParameters { get; set; }

    public bool HasLive { get; set; }

    public DateTime DiaryDate { get; set; }

    public string Course { get; set; }

    public string LessonNotes { get; set; }

    public string LessonVideo { get; set; }

    public Guid? LessonPdfId { get; set; }

    public string TeacherFirstName { get; set; }

    public string TeacherLastName { get; set; }

    public IList<StudentAbsenceItem> Absences { get; set; }

    public bool IsTeacher { get; set; }

    public bool IsStudent { get; set; }

    public bool IsParent { get; set; }

    public bool CanShowLiveButton { get; set; }

    private bool areAbsencesBeenTaken { get; set; }

    private bool hasPersonalNotes { get; set; }

    private Stream pdfDocument { get; set; }

    public bool ShowTeacherName => IsStudent || IsParent;

    public bool IsCancelled => this.LessonState == DiaryState.Cancelled;

    public bool IsCompleted => this.LessonState == DiaryState.Completed;

    public bool IsInProgress => this.GetIsInProgress();

    public bool IsLive => this.GetIsLive();

    public bool AreTeacherActionsAvailable => this.GetTeacherActionsAvailable();

    public bool HasLiveBottomIcon => this.GetHasLiveBottomIcon();


    /// <summary>
    /// Equivalent to IsVideoButtonVisible || IsPdfButtonVisible.
    /// </summary>
    public bool AreButtonsVisible => !string.IsNullOrEmpty(this.LessonVideo) || this.LessonPdfId.HasValue;


    public bool AreAbsencesBeenTaken
    {
        get { return areAbsencesBeenTaken; }
        set { areAbsencesBeenTaken = value; }
    }

    public bool HasPersonalNotes
    {
        get { return hasPersonalNotes; }
        set { hasPersonalNotes = value; }
    }

    public Stream PdfDocument
    {
        get { return pdfDocument; }
        set { pdfDocument = value; }
    }

    public bool IsPdfButtonVisible => this.LessonPdfId.HasValue;
    public bool IsVideoButtonVisible => !String.IsNullOrEmpty(this.LessonVideo); 
    public bool HasInstuctionsForStudents => !String.IsNullOrEmpty(this.LessonNotes);

    public bool IsLiveVisible
    {
        get
        {
            // The name arguments only feed the uname part, so this checks whether LiveParameters
            // can form a link at all.
            if (String.IsNullOrEmpty(this.LessonStart)
               || String.IsNullOrEmpty(this.LessonEnd)
               || String.IsNullOrEmpty(this.PrepareLiveUrl("S", "N")))
            {
                return false;
            }

            // el-GR formatting puts the day first, so dd/MM/yyyy round-trips through Parse. A
            // LessonStart text that cannot be parsed makes DateTime.Parse throw FormatException.
            var diaryDateToString = this.DiaryDate.ToString("dd/MM/yyyy", new CultureInfo("el-GR"));

            DateTime startDate = DateTime.Parse(diaryDateToString + " " + this.LessonStart, new CultureInfo("el-GR"));
            DateTime endDate = DateTime.Parse(diaryDateToString + " " + this.LessonEnd, new CultureInfo("el-GR"));
            // Now is rebuilt from hours and minutes only, so seconds drop and the end minute
            // counts in full. For example, with 10:00 to 10:45, 10:45:30 becomes 10:45 and is
            // visible, while 10:46 is not.
            DateTime nowDate = DateTime.Parse(DateTime.Now.ToString("dd/MM/yyyy", new CultureInfo("el-GR")) + " " + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm"), new CultureInfo("el-GR"));

            return startDate <= nowDate && endDate >= nowDate;
        }
    }

    public bool AreParentStudentActionsAvailable => this.GetParentStudentActionsAvailable();

    /// <summary>
    /// Starts Absences as an empty list so callers can add to it or enumerate it without a null
    /// check.
    /// </summary>
    public DiaryModel()
    {
        Absences = new List<StudentAbsenceItem>();
    }

    public string PrepareLiveUrl(string surname, string name)
    {
        var videoConferencingParameters = this.LiveParameters;

        string url = string.Empty;

        if (!string.IsNullOrEmpty(videoConferencingParameters) && videoConferencingParameters.Split(',').Length == 2)
        {
            string vc = videoConferencingParameters.Split(':')[0].Trim();
            string parameters = videoConferencingParameters.Split(':')[1].Trim();

            if (!string.IsNullOrEmpty(vc) && vc == "Zoom")
            {
                var zoomUrl = parameters.Split(',')[0];
                var zoomPassword = parameters.Split(',')[1];
                var joinName = System.Net.WebUtility.UrlEncode(surname + " " + name);
                url = $"zoomus@@https://zoom.us/j/{zoomUrl}?pwd={zoomPassword}&uname={joinName}";
            }

        }

        return url;

    }

    /// <summary>
    /// True only for a teacher, and only when the lesson has at least one of these: notes, a video,
    /// a PDF, taken absences or personal notes.
    /// </summary>
    private bool GetTeacherActionsAvailable()
    {
        if (!this.IsTeacher)
        {
            return false;
        }

        if (String.IsNullOrEmpty(this.LessonNotes) && String.IsNullOrEmpty(this.LessonVideo)
            && !this.LessonPdfId.HasValue && !this.AreAbsencesBeenTaken && !this.HasPersonalNotes)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the same content test as the teacher version, but the role check passes for a student
    /// or a parent.
    /// </summary>
    private bool GetParentStudentActionsAvailable()
    {
        if (!this.IsStudent && !this.IsParent)
        {
            return false;
        }

        if (String.IsNullOrEmpty(this.LessonNotes) && String.IsNullOrEmpty(this.LessonVideo)
            && !this.LessonPdfId.HasValue && !this.AreAbsencesBeenTaken && !this.HasPersonalNotes)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// With CanShowLiveButton set, an in-progress lesson that has a live session reports IsLive
    /// instead of IsInProgress, so the two never hold together. Without it, IsLive is always false
    /// and HasLiveBottomIcon reflects HasLive.
    /// </summary>
    private bool GetIsInProgress()
    {
        if (this.CanShowLiveButton)
        {
            return this.LessonState == DiaryState.InProgress && !this.HasLive;
        }

        return this.LessonState == DiaryState.InProgress;
    }

    private bool GetIsLive()
    {
        return this.LessonState == DiaryState.InProgress && this.HasLive && this.CanShowLiveButton;
    }

    private bool GetHasLiveBottomIcon()
    {
        return this.HasLive && !this.CanShowLiveButton;
    }
}
