/*
 * Defines the filter choices a teacher can grade against: one academic period pair, lists of grade
 * period and evaluation pairs, and course lessons, each with its students. A filters input carries
 * a teacher id and a type id. A grade input carries the chosen teacher, period, evaluation and
 * lesson ids.
 */
using AbpFramework.Models;

namespace RenriRen.Shared.Dtos;

public class TeacherGradeFiltersDto
{
    public KeyValuePair<string, int> AcademicPeriod { get; set; }
    public IList<KeyValuePair<string, int>> GradePeriods { get; set; }
    public IList<GradeCourseLesson> CourseLessons { get; set; }
    public IList<KeyValuePair<string, int>> Evaluations { get; set; }

    /// <summary>
    /// Groups one course and lesson pair with the students who can be graded in it.
    /// </summary>
    public class GradeCourseLesson
    {
        public int CourseId { get; set; }
        public string? CourseName { get; set; }
        public int LessonId { get; set; }
        public string? LessonName { get; set; }

        public List<Student> Students { get; set; }

        public GradeCourseLesson()
        {
            // Starts each lesson with an empty student list, so it is never null unless it is
            // replaced later.
            Students = new List<Student>();
        }

        public class Student
        {
            public int StudentId { get; set; }
            public string StudentFirstName { get; set; }
            public string? StudentLastName { get; set; }
            /// <summary>
            /// The maximum value is held as text, for each student.
            /// </summary>
            public string? MaxValue { get; set; }
        }
    }
}

public class TeacherGradeFiltersInput
{
    public int TeacherId { get; set; }
    public int TypeId { get; set; }
}

public class TeacherGradeInput
{
    public int TeacherId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int GradePeriodId { get; set; }
    public int EvaluationId { get; set; }
    public int LessonId { get; set; }
}
