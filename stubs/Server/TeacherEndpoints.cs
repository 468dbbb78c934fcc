// Stand-in for the school's server (not the real one): the teacher's Mobile endpoints: diary, absences, lesson notes, grades and groups.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace RenriRen.Server;

public static class TeacherEndpoints
{
    const string Mobile = "api/services/app/Mobile/";
    const string Unjustified = "ΑΔΙΚΑΙΟΛΟΓΗΤΗ";
    static readonly Regex Numeric = new(@"^[+]?([0-9]+(\.[0-9]*)?|\.[0-9]+)$");

    class DiaryInput
    {
        public int TeacherId { get; set; }
        public DateTime Date { get; set; }
    }

    class AbsenceInput
    {
        public int? Id { get; set; }
        public int DiaryId { get; set; }
        public int StudentId { get; set; }
        public int? AbsencesTypeId { get; set; }
        public bool HasAbsence { get; set; }
        public int TenantId { get; set; }
    }

    class NotesInput
    {
        public int TeacherId { get; set; }
        public int DiaryId { get; set; }
        public string Notes { get; set; }
        public bool AbsencesSubmitted { get; set; }
    }

    class GradesInput
    {
        public int TeacherId { get; set; }
        public int AcademicPeriodId { get; set; }
        public int GradePeriodId { get; set; }
        public int EvaluationId { get; set; }
        public int LessonId { get; set; }
    }

    class FiltersInput
    {
        public int TeacherId { get; set; }
        public int TypeId { get; set; }
    }

    class GradeInput
    {
        public int? Id { get; set; }
        public DateTime EvaluationDate { get; set; }
        public DateTime? GradeDate { get; set; }
        public int Effort { get; set; }
        public string GradeValue { get; set; }
        public string Notes { get; set; }
        public int StudentId { get; set; }
        public int AcademicPeriodId { get; set; }
        public int GradePeriodId { get; set; }
        public int CourseId { get; set; }
        public int? EvaluationId { get; set; }
        public int LessonId { get; set; }
        public int TeacherId { get; set; }
        public int TenantId { get; set; }
    }

    class CoursesInput
    {
        public int TeacherId { get; set; }
        public int AcademicPeriodId { get; set; }
        public int CourseId { get; set; }
        public int LessonId { get; set; }
    }

    public static void Map(WebApplication app, School school)
    {
        app.MapGet(Mobile + "GetTeacherDiary", (HttpContext ctx) =>
        {
            var input = Api.Query<DiaryInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            var entries = school.DiaryEntries
                .Where(e => e.TeacherId == teacher.Id && e.Date == input.Date.Date)
                .OrderBy(e => e.Start, StringComparer.Ordinal)
                .Select(e => Diary(school, e));
            return Api.Ok(new { items = entries.ToList() });
        });

        app.MapPost(Mobile + "CreateOrEditStudentAbsencesInDiary", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var teacher = school.TeacherOf(user) ?? throw new ApiException(403, "Only a teacher can take absences");
            var rows = await Api.Body<List<AbsenceInput>>(ctx);
            foreach (var row in rows)
            {
                if (row.TenantId != 0 && row.TenantId != user.TenantId) throw new ApiException(403, "The absences are for another school");
                var entry = school.DiaryEntries.FirstOrDefault(e => e.Id == row.DiaryId)
                    ?? throw Api.Fail("The absences were not saved", $"There is no lesson {row.DiaryId} in the diary");
                if (entry.TeacherId != teacher.Id) throw new ApiException(403, "You can only take absences in your own lessons");
                if (!IsEnrolled(school, entry.CourseId, row.StudentId))
                    throw Api.Fail("The absences were not saved", $"Student {row.StudentId} is not in the course of lesson {entry.Id}");
                if (row.AbsencesTypeId is int typeId && !school.AbsenceTypes.Any(t => t.Id == typeId && t.TenantId == user.TenantId))
                    throw Api.Fail("The absences were not saved", $"There is no absence type {typeId}");
                if (row.Id is int id && school.Absences.FirstOrDefault(a => a.Id == id) is { } stored
                    && (stored.DiaryEntryId != entry.Id || stored.StudentId != row.StudentId))
                    throw Api.Fail("The absences were not saved", $"Absence {id} is not of student {row.StudentId} in lesson {entry.Id}");
            }
            foreach (var row in rows)
            {
                var existing = school.Absences.FirstOrDefault(a => a.DiaryEntryId == row.DiaryId && a.StudentId == row.StudentId);
                if (!row.HasAbsence)
                    school.Absences.RemoveAll(a => a.DiaryEntryId == row.DiaryId && a.StudentId == row.StudentId);
                else if (existing == null)
                    school.Absences.Add(new Absence
                    {
                        Id = School.NextId(school.Absences.Select(a => a.Id)),
                        DiaryEntryId = row.DiaryId,
                        StudentId = row.StudentId,
                        AbsenceTypeId = row.AbsencesTypeId ?? UnjustifiedType(school, user.TenantId),
                        Hours = 1
                    });
                else if (row.AbsencesTypeId is int typeId)
                    existing.AbsenceTypeId = typeId;
                school.DiaryEntries.First(e => e.Id == row.DiaryId).AbsencesSubmitted = true;
            }
            return Api.Ok();
        });

        app.MapPost(Mobile + "CreateOrEditTeacherDiaryNotes", async (HttpContext ctx) =>
        {
            var input = await Api.Body<NotesInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            var entry = school.DiaryEntries.FirstOrDefault(e => e.Id == input.DiaryId)
                ?? throw Api.Fail("The notes were not saved", $"There is no lesson {input.DiaryId} in the diary");
            if (entry.TeacherId != teacher.Id) throw new ApiException(403, "You can only write notes for your own lessons");
            entry.LessonNotes = string.IsNullOrWhiteSpace(input.Notes) ? null : input.Notes;
            if (input.AbsencesSubmitted) entry.AbsencesSubmitted = true;
            return Api.Ok();
        });

        app.MapGet(Mobile + "GetTeacherGrades", (HttpContext ctx) =>
        {
            var input = Api.Query<GradesInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            var groups = school.Grades
                .Where(g => g.TeacherId == teacher.Id
                    && (input.AcademicPeriodId == 0 || g.AcademicPeriodId == input.AcademicPeriodId)
                    && (input.GradePeriodId == 0 || g.GradePeriodId == input.GradePeriodId)
                    && (input.EvaluationId == 0 || g.EvaluationId == input.EvaluationId)
                    && (input.LessonId == 0 || g.LessonId == input.LessonId))
                .GroupBy(g => (g.CourseId, g.LessonId, g.EvaluationId, g.GradePeriodId, g.EvaluationDate.Date))
                .Select(group => GradeGroup(school, group.Key.Date, group.ToList()))
                .OrderByDescending(g => g.EvaluationDate).ThenBy(g => g.Course).ThenBy(g => g.LessonName);
            return Api.Ok(new { items = groups.Select(g => g.Answer).ToList() });
        });

        var gradeFilters = (HttpContext ctx) =>
        {
            var input = Api.Query<FiltersInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            var current = school.CurrentPeriod(teacher.TenantId);
            var taught = school.TeachingAssignments.Where(a => a.TeacherId == teacher.Id).Select(a => a.AcademicPeriodId).ToHashSet();
            var periods = school.AcademicPeriods
                .Where(p => p.TenantId == teacher.TenantId && (taught.Contains(p.Id) || p == current) && (input.TypeId != 1 || p == current))
                .OrderBy(p => p.Start)
                .Select(p =>
                {
                    var assignments = Assignments(school, teacher, p.Id).ToList();
                    var lessonIds = assignments.Select(a => a.LessonId).ToHashSet();
                    return new
                    {
                        academicPeriod = new { key = p.Name, value = p.Id },
                        gradePeriods = school.GradePeriods.Where(g => g.AcademicPeriodId == p.Id).OrderBy(g => g.Start)
                            .Select(g => new { key = g.Name, value = g.Id }).ToList(),
                        courseLessons = assignments.Select(a => new
                        {
                            courseId = a.CourseId,
                            courseName = CourseName(school, a.CourseId),
                            lessonId = a.LessonId,
                            lessonName = LessonOf(school, a.LessonId)?.Name,
                            students = StudentsOf(school, a.CourseId).Select(s => new
                            {
                                studentId = s.Id,
                                studentFirstName = s.FirstName,
                                studentLastName = s.LastName,
                                maxValue = (string)null
                            }).ToList()
                        }).ToList(),
                        evaluations = school.Evaluations
                            .Where(e => e.TenantId == teacher.TenantId && (e.AcademicPeriodId == null || e.AcademicPeriodId == p.Id)
                                && (e.LessonId == null || lessonIds.Contains(e.LessonId.Value)))
                            .OrderBy(e => e.Id)
                            .Select(e => new { key = EvaluationKey(e), value = e.Id }).ToList()
                    };
                });
            return Api.Ok(new { items = periods.ToList() });
        };
        app.MapGet(Mobile + "GetTeacherGradeFilters", gradeFilters);
        app.MapGet(Mobile + "GetTeacherGradeFiltersv2", gradeFilters);

        app.MapPost(Mobile + "CreateOrEditStudentGradesInCourse", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var rows = await Api.Body<List<GradeInput>>(ctx);
            var inserted = new HashSet<(int, int, int, int, int)>();
            foreach (var row in rows)
            {
                var teacher = Auth.OwnTeacher(ctx, school, row.TeacherId);
                if (row.TenantId != 0 && row.TenantId != user.TenantId) throw new ApiException(403, "The grades are for another school");
                var who = $"Student {row.StudentId}: ";
                if (!school.TeachingAssignments.Any(a => a.TeacherId == teacher.Id && a.CourseId == row.CourseId
                        && a.LessonId == row.LessonId && a.AcademicPeriodId == row.AcademicPeriodId))
                    throw RejectGrades(who + $"you do not teach lesson {row.LessonId} to course {row.CourseId} in academic period {row.AcademicPeriodId}");
                if (!school.GradePeriods.Any(g => g.Id == row.GradePeriodId && g.AcademicPeriodId == row.AcademicPeriodId))
                    throw RejectGrades(who + $"grade period {row.GradePeriodId} is not in academic period {row.AcademicPeriodId}");
                if (!IsEnrolled(school, row.CourseId, row.StudentId))
                    throw RejectGrades(who + $"the student is not in course {row.CourseId}");
                var evaluation = school.Evaluations.FirstOrDefault(e => e.Id == row.EvaluationId && e.TenantId == user.TenantId
                        && (e.AcademicPeriodId == null || e.AcademicPeriodId == row.AcademicPeriodId)
                        && (e.LessonId == null || e.LessonId == row.LessonId))
                    ?? throw RejectGrades(who + $"evaluation {row.EvaluationId} is not offered for this lesson");
                switch (evaluation.EvaluationTypeId)
                {
                    case 1 when row.GradeValue == null || !Numeric.IsMatch(row.GradeValue):
                        throw RejectGrades(who + $"the grade \"{row.GradeValue}\" is not a number");
                    case 1 when evaluation.MaxEvaluation is int max && decimal.Parse(row.GradeValue, CultureInfo.InvariantCulture) > max:
                        throw RejectGrades(who + $"the grade {row.GradeValue} is over the maximum {max}");
                    case 2 when !evaluation.EvalParameters.Any(p => p.Abbreviation == row.GradeValue):
                        throw RejectGrades(who + $"the grade \"{row.GradeValue}\" is not one of "
                            + string.Join(", ", evaluation.EvalParameters.OrderBy(p => p.DisplayOrder).Select(p => p.Abbreviation)));
                    case 3 when string.IsNullOrWhiteSpace(row.Notes):
                        throw RejectGrades(who + "the remark is empty");
                }
                if (row.Id is int id)
                {
                    var grade = school.Grades.FirstOrDefault(g => g.Id == id);
                    if (grade == null || grade.TeacherId != teacher.Id || grade.StudentId != row.StudentId)
                        throw RejectGrades(who + $"there is no grade {id} of yours for this student");
                }
                else if (!evaluation.IsRepeat)
                {
                    var key = (row.StudentId, row.CourseId, row.LessonId, evaluation.Id, row.GradePeriodId);
                    if (!inserted.Add(key) || school.Grades.Any(g => g.StudentId == row.StudentId && g.CourseId == row.CourseId
                            && g.LessonId == row.LessonId && g.EvaluationId == evaluation.Id && g.GradePeriodId == row.GradePeriodId))
                        throw RejectGrades(who + $"the student already has a grade for \"{evaluation.Title}\" in this grade period");
                }
            }
            foreach (var row in rows)
            {
                var grade = row.Id is int id ? school.Grades.First(g => g.Id == id) : null;
                if (grade == null)
                {
                    grade = new Grade
                    {
                        Id = School.NextId(school.Grades.Select(g => g.Id)),
                        TenantId = user.TenantId,
                        StudentId = row.StudentId,
                        CourseId = row.CourseId,
                        LessonId = row.LessonId,
                        TeacherId = row.TeacherId,
                        AcademicPeriodId = row.AcademicPeriodId,
                        GradePeriodId = row.GradePeriodId,
                        EvaluationId = row.EvaluationId.Value
                    };
                    school.Grades.Add(grade);
                }
                grade.GradeValue = row.GradeValue ?? "";
                grade.Notes = string.IsNullOrWhiteSpace(row.Notes) ? null : row.Notes;
                grade.Effort = row.Effort;
                grade.EvaluationDate = row.EvaluationDate == default ? School.Today : row.EvaluationDate.Date;
                grade.GradeDate = row.GradeDate ?? School.Now;
            }
            return Api.Ok();
        });

        app.MapGet(Mobile + "GetTeacherCourses", (HttpContext ctx) => TeacherCourses(ctx, school, true));
        app.MapGet(Mobile + "GetTeacherCoursesOnly", (HttpContext ctx) => TeacherCourses(ctx, school, false));

        app.MapGet(Mobile + "GetTeacherCourseStudents", (HttpContext ctx) =>
        {
            var input = Api.Query<CoursesInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            var assignment = Assignments(school, teacher, input.AcademicPeriodId)
                .FirstOrDefault(a => a.CourseId == input.CourseId && a.LessonId == input.LessonId)
                ?? throw new ApiException(403, "You do not teach this lesson to this course");
            return Api.Ok(new { items = new[] { new { courseLessons = new[] { new[] { CourseLesson(school, assignment, true) } } } } });
        });
    }

    static Lesson LessonOf(School school, int id) => school.Lessons.FirstOrDefault(l => l.Id == id);
    static string CourseName(School school, int id) => school.Courses.FirstOrDefault(c => c.Id == id)?.Name;
    static Evaluation EvaluationOf(School school, int id) => school.Evaluations.FirstOrDefault(e => e.Id == id);

    static bool IsEnrolled(School school, int courseId, int studentId) =>
        school.Enrollments.Any(e => e.CourseId == courseId && e.StudentId == studentId);

    static IEnumerable<Student> StudentsOf(School school, int courseId) => school.Students
        .Where(s => IsEnrolled(school, courseId, s.Id))
        .OrderBy(s => s.LastName).ThenBy(s => s.FirstName);

    /// <summary>The teacher's (course, lesson) pairs in the period (0 = every period), by course and lesson name.</summary>
    static IEnumerable<TeachingAssignment> Assignments(School school, Teacher teacher, int academicPeriodId) => school.TeachingAssignments
        .Where(a => a.TeacherId == teacher.Id && (academicPeriodId == 0 || a.AcademicPeriodId == academicPeriodId))
        .OrderBy(a => CourseName(school, a.CourseId)).ThenBy(a => LessonOf(school, a.LessonId)?.Name);

    static int UnjustifiedType(School school, int tenantId)
    {
        var types = school.AbsenceTypes.Where(t => t.TenantId == tenantId).ToList();
        return (types.FirstOrDefault(t => t.Name == Unjustified) ?? types.FirstOrDefault()
            ?? throw Api.Fail("The absences were not saved", "The school has no absence types")).Id;
    }

    /// <summary>The dashboard's diary item of one entry as named fields, for the per-day diaries to add theirs to.</summary>
    internal static Dictionary<string, object> DiaryItem(School school, DiaryEntry e) =>
        JsonSerializer.SerializeToElement(DashboardEndpoints.Item(school, e), Api.Json)
            .EnumerateObject().ToDictionary(p => p.Name, p => (object)p.Value);

    /// <summary>One TeacherDiaryDto: the item fields plus the entry's id, date, notes, files and one absence row per enrolled student.</summary>
    static Dictionary<string, object> Diary(School school, DiaryEntry e)
    {
        var diary = DiaryItem(school, e);
        diary["diaryId"] = e.Id;
        diary["diaryDate"] = e.Date;
        diary["lessonNotes"] = e.LessonNotes;
        diary["lessonVideo"] = e.LessonVideo;
        diary["lessonPdfId"] = e.LessonPdfId;
        diary["absences"] = StudentsOf(school, e.CourseId).Select(s =>
        {
            var absence = school.Absences.FirstOrDefault(a => a.DiaryEntryId == e.Id && a.StudentId == s.Id);
            return new
            {
                studentId = s.Id,
                absenceId = absence?.Id,
                hasAbsence = absence != null,
                studentFullName = $"{s.LastName} {s.FirstName}",
                studentFirstName = s.FirstName,
                studentLastName = s.LastName
            };
        }).ToList();
        return diary;
    }

    static int? MaxOf(Evaluation e) => e?.EvaluationTypeId == 1 ? e.MaxEvaluation : null;

    /// <summary>A type 2 evaluation's choices as the JSON array string the app parses; null for the other types.</summary>
    static string EvalParameters(Evaluation e) => e?.EvaluationTypeId == 2
        ? JsonSerializer.Serialize(e.EvalParameters.OrderBy(p => p.DisplayOrder)
            .Select(p => new { id = p.Id, abbreviation = p.Abbreviation, pass = p.Pass, displayOrder = p.DisplayOrder }), Api.Json)
        : null;

    /// <summary>The JSON string the teacher's filters use as an evaluation's key.</summary>
    static string EvaluationKey(Evaluation e) => JsonSerializer.Serialize(new
    {
        title = e.Title,
        maxEvaluation = MaxOf(e)?.ToString(CultureInfo.InvariantCulture),
        evaluationTypeId = e.EvaluationTypeId,
        evalParameters = EvalParameters(e),
        isRepeat = e.IsRepeat
    }, Api.Json);

    record GradeGroupAnswer(DateTime EvaluationDate, string Course, string LessonName, object Answer);

    /// <summary>One TeacherGradeDto: the grades of one evaluation on one date, with a row for every student of the course.</summary>
    static GradeGroupAnswer GradeGroup(School school, DateTime evaluationDate, List<Grade> grades)
    {
        var first = grades[0];
        var evaluation = EvaluationOf(school, first.EvaluationId);
        var course = CourseName(school, first.CourseId);
        var lesson = LessonOf(school, first.LessonId)?.Name;
        var students = StudentsOf(school, first.CourseId)
            .Concat(school.Students.Where(s => grades.Any(g => g.StudentId == s.Id)))
            .Distinct()
            .Select(s =>
            {
                var grade = grades.Where(g => g.StudentId == s.Id).OrderByDescending(g => g.GradeDate).ThenByDescending(g => g.Id).FirstOrDefault();
                return new
                {
                    studentId = s.Id,
                    studentFirstName = s.FirstName,
                    studentLastName = s.LastName,
                    gradeId = grade?.Id,
                    gradeValue = grade?.GradeValue,
                    notes = grade?.Notes,
                    maxEvaluation = MaxOf(evaluation)
                };
            }).ToList();
        return new GradeGroupAnswer(evaluationDate, course, lesson, new
        {
            course,
            lessonName = lesson,
            gradeDate = (DateTime?)grades.Max(g => g.GradeDate),
            evaluationDate,
            totalStudents = students.Count,
            totalEvaluations = students.Count(s => s.gradeId != null),
            courseId = first.CourseId,
            lessonId = first.LessonId,
            evaluationId = (int?)first.EvaluationId,
            evaluation = evaluation?.Title,
            evalParameters = EvalParameters(evaluation),
            academicPeriodId = first.AcademicPeriodId,
            gradePeriodId = first.GradePeriodId,
            gradePeriod = school.GradePeriods.FirstOrDefault(g => g.Id == first.GradePeriodId)?.Name,
            evaluationTypeId = evaluation?.EvaluationTypeId ?? 0,
            studentGrades = students
        });
    }

    static string Initial(string name) => string.IsNullOrEmpty(name) ? "" : name[..1];

    static ApiException RejectGrades(string details) => Api.Fail("The grades were not saved", details);

    /// <summary>One TeacherCoursesDto whose CourseLessons has one list per course, with or without the students.</summary>
    static IResult TeacherCourses(HttpContext ctx, School school, bool withStudents)
    {
        var input = Api.Query<CoursesInput>(ctx);
        var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
        var courses = Assignments(school, teacher, input.AcademicPeriodId)
            .GroupBy(a => a.CourseId)
            .Select(course => course.Select(a => CourseLesson(school, a, withStudents)).ToList())
            .ToList();
        return Api.Ok(new { items = new[] { new { courseLessons = courses } } });
    }

    static object CourseLesson(School school, TeachingAssignment a, bool withStudents) => new
    {
        courseId = a.CourseId,
        lessonId = a.LessonId,
        courseName = CourseName(school, a.CourseId),
        lessonName = LessonOf(school, a.LessonId)?.Name,
        students = withStudents ? StudentsOf(school, a.CourseId).Select(s => StudentRecord(school, s, a)).ToList() : []
    };

    /// <summary>A StudentSimple: names, initials and picture, with the student's grades and absences in this course lesson and period.</summary>
    static object StudentRecord(School school, Student s, TeachingAssignment a)
    {
        var grades = school.Grades
            .Where(g => g.StudentId == s.Id && g.CourseId == a.CourseId && g.LessonId == a.LessonId && g.AcademicPeriodId == a.AcademicPeriodId)
            .OrderByDescending(g => g.EvaluationDate).ThenByDescending(g => g.GradeDate)
            .Select(g =>
            {
                var evaluation = EvaluationOf(school, g.EvaluationId);
                return new
                {
                    gradePeriod = school.GradePeriods.FirstOrDefault(p => p.Id == g.GradePeriodId)?.Name,
                    gradeDate = (DateTime?)g.GradeDate,
                    evaluationDate = (DateTime?)g.EvaluationDate,
                    gradeValue = g.GradeValue,
                    maxEvaluation = MaxOf(evaluation)?.ToString(CultureInfo.InvariantCulture),
                    evaluation = evaluation?.Title,
                    evalTypeId = evaluation?.EvaluationTypeId ?? 0,
                    notes = g.Notes
                };
            }).ToList();
        var lessonName = LessonOf(school, a.LessonId)?.Name;
        var absences = school.Absences
            .Where(x => x.StudentId == s.Id)
            .Join(school.DiaryEntries.Where(e => e.CourseId == a.CourseId && e.LessonId == a.LessonId && e.AcademicPeriodId == a.AcademicPeriodId),
                x => x.DiaryEntryId, e => e.Id, (x, e) => (absence: x, entry: e))
            .OrderByDescending(p => School.StartOf(p.entry))
            .Select(p => new
            {
                id = p.absence.Id,
                absenseDate = p.entry.Date,
                absenseTimeFrom = School.StartOf(p.entry),
                absenseTimeTo = School.EndOf(p.entry),
                absenceTypeId = p.absence.AbsenceTypeId,
                absenceType = school.AbsenceTypes.FirstOrDefault(t => t.Id == p.absence.AbsenceTypeId)?.Name,
                absenceHours = (decimal?)p.absence.Hours,
                lessonName
            }).ToList();
        return new
        {
            studentId = s.Id,
            studentFirstName = s.FirstName,
            studentLastName = s.LastName,
            photo = (object)null,
            nameFirstLetters = Initial(s.FirstName) + Initial(s.LastName),
            studentPictureId = s.PictureId,
            grades,
            absences
        };
    }
}
