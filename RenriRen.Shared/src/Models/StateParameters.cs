/*
 * Declares immutable records implementing IParameters, each bundling the values one screen or
 * popup needs from the code that opens it.
 */
using Microsoft.Maui.Controls;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Models.Users;
using RDC.Maui.Common.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenriRen.Shared.Models
{
    public record TeacherGradesInsertNewGradeParameter(TeacherGradeFiltersDto TeacherGradeFiltersDto,
        int SelectedGradePeriod, int SelectedCourseId, int SelectedLessonId, int EvaluatuionType) : IParameters;
    public record TeacherGroupStudentsParameter(TeacherCoursesDto.CourseLesson CourseLesson) : IParameters;
    public record StudentDataParameter(StudentSimpleModel Student, TeacherCoursesDto.CourseLesson CourseLesson) : IParameters;
    /// <summary>
    /// ImageSource defaults to null, so only callers that show an image need to pass one.
    /// </summary>
    public record PopupViewParameter(PopupContentType popupContentType, string webViewSource, string pdfId, ImageSource imageSource = null) : IParameters;
    /// <summary>
    /// FetchData defaults to false unless a caller asks for it.
    /// </summary>
    public record DiaryDetailedParameter(DiaryModel DiaryModel, System.DateTime Date, bool FetchData = false) : IParameters;
    /// <summary>
    /// The receiver can complete resultTask with a list of absences, which then reaches any caller
    /// awaiting resultTask.Task.
    /// </summary>
    public record StudentAbsencesParameter(IList<StudentAbsenceItem> Absences, TaskCompletionSource<IList<StudentAbsenceItem>> resultTask) : IParameters;
    public record StudentParameter(ParentStudentModel ParentStudentModel) : IParameters;
}
