/*
 * Defines the nested shapes for a teacher's courses, built as course lessons, then their students,
 * then each student's grades and absences. Constructors create empty Students and Grades lists, so
 * those can be added to at once. The Absences list is not created by any constructor. Two inputs
 * select the data: one by teacher and academic period, and one narrower input that also names a
 * course and lesson.
 */
using MvvmHelpers;

namespace RenriRen.Shared.Dtos;

public class TeacherCoursesDto
{
    /// <summary>
    /// An array whose elements are lists of course lessons; how lessons are grouped into elements
    /// is set by whoever fills it.
    /// </summary>
    public List<CourseLesson>[] CourseLessons { get; set; }

    public class CourseLesson
    {
        public CourseLesson()
        {
            Students = new List<StudentSimple>();
        }

        public int CourseId { get; set; }
        public int LessonId { get; set; }

        public string? CourseName { get; set; }
        public string? LessonName { get; set; }
        public IList<StudentSimple> Students { get; set; }

        public class StudentSimple
        {
            public StudentSimple()
            {
                Grades = new List<StudentGrade>();
            }
            public string StudentFirstName { get; set; }
            public string StudentLastName { get; set; }
            /// <summary>
            /// Typed as object, so readers must cast it to whatever type was stored.
            /// </summary>
            public object Photo { get; set; }
            public string? NameFirstLetters { get; set; }
            public Guid? StudentPictureId { get; set; }
            public IList<StudentGrade> Grades { get; set; }            
            /// <summary>
            /// No constructor fills this list, unlike Grades, so it is null until it is assigned.
            /// </summary>
            public IList<StudentAbsenceDto> Absences { get; set; }

            public class StudentGrade
            {
                public string? GradePeriod { get; set; }
                public DateTime? GradeDate { get; set; }
                /// <summary>
                /// Both dates are nullable here, while the student grade list shape requires an
                /// evaluation date.
                /// </summary>
                public DateTime? EvaluationDate { get; set; }
                public string GradeValue { get; set; }
                public string? MaxEvaluation { get; set; }
                public string? Evaluation { get; set; }
                public int EvalTypeId { get; set; }
                public string? Notes { get; set; }
            }
        }
    }
}

public class TeacherCourseStudentsInput
{
    public int TeacherId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int CourseId { get; set; }
    public int LessonId { get; set; }
}

public class TeacherCoursesInput
{
    public int TeacherId { get; set; }
    public int AcademicPeriodId { get; set; }
}
