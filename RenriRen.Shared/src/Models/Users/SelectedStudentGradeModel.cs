/*
 * Adds display switches to a teacher-course student grade: a comment flag for EvalTypeId 3, and a
 * numeric-against-max flag.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace RenriRen.Shared.Models.Users;
public class SelectedStudentGradeModel : TeacherCoursesDto.CourseLesson.StudentSimple.StudentGrade, INotifyPropertyChanged
{
    /// <summary>
    /// GradeValue 8.5 with MaxEvaluation 10 and EvalTypeId 1 gives true; 8,5 fails IsDecimal, so it
    /// gives false.
    /// </summary>
    public bool HasMaxValue => !string.IsNullOrEmpty(MaxEvaluation) && !string.IsNullOrEmpty(GradeValue) && IsDecimal(GradeValue) && EvalTypeId == 1;
    public bool HasNotMaxValue => !HasMaxValue && EvalTypeId != 3;
    public bool IsComment => EvalTypeId == 3;
    private bool IsDecimal(string value)
    {
        // Accepts an optional leading plus and a dot decimal, so 5, 5., .5 and +5.25 pass; a minus
        // sign, comma, space or empty string fails.
        if (Regex.IsMatch(value, @"^[+]?([0-9]+(?:[\.][0-9]*)?|\.[0-9]+)$"))
        {
            return true;
        }
        return false;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
