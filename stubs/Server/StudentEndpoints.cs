// Stand-in for the school's server (not the real one): the student's and parent's diary, grades and absences (api/services/app/Mobile/...).
namespace RenriRen.Server;

public static class StudentEndpoints
{
    const string Mobile = "api/services/app/Mobile/";

    class StudentInput
    {
        public int StudentId { get; set; }
        public DateTime Date { get; set; }
    }

    class GradeInput
    {
        public int StudentId { get; set; }
        public int AcademicPeriodId { get; set; }
        public int GradePeriodId { get; set; }
        public int EvaluationId { get; set; }
        public int LessonId { get; set; }
    }

    class AbsenceInput
    {
        public int StudentId { get; set; }
        public int AcademicPeriodId { get; set; }
        public int LessonId { get; set; }
        public int AbsenceTypeId { get; set; }
    }

    class EntityDiaryInput
    {
        public int AcademicPeriodId { get; set; }
        public int EntityId { get; set; }
        public int EntityType { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }

    record Pair(string Key, int Value);

    public static void Map(WebApplication app, School school)
    {
        app.MapGet(Mobile + "GetStudentDiary", (HttpContext ctx) =>
        {
            var input = Api.Query<StudentInput>(ctx);
            var student = Auth.ReadableStudent(ctx, school, input.StudentId);
            var courseIds = school.CourseIdsOf(student);
            var items = school.DiaryEntries
                .Where(e => e.TenantId == student.TenantId && courseIds.Contains(e.CourseId) && e.Date == input.Date.Date)
                .OrderBy(e => e.Start)
                .Select(e =>
                {
                    var teacher = school.Teachers.FirstOrDefault(t => t.Id == e.TeacherId);
                    var dto = TeacherEndpoints.DiaryItem(school, e);
                    dto["lessonNotes"] = e.LessonNotes;
                    dto["lessonVideo"] = e.LessonVideo;
                    dto["lessonPdfId"] = e.LessonPdfId;
                    dto["diaryDate"] = e.Date;
                    dto["teacherFirstName"] = teacher?.FirstName;
                    dto["teacherLastName"] = teacher?.LastName;
                    return dto;
                })
                .ToList();
            return Api.Ok(new { items });
        });

        app.MapGet(Mobile + "GetStudentGradeFilters", (HttpContext ctx) =>
        {
            var input = Api.Query<StudentInput>(ctx);
            var student = Auth.ReadableStudent(ctx, school, input.StudentId);
            var items = PeriodsOf(school, student).Select(p =>
            {
                var lessons = LessonsOf(school, student, p.Id);
                var usedEvaluations = school.Grades.Where(g => g.StudentId == student.Id && g.AcademicPeriodId == p.Id).Select(g => g.EvaluationId).ToHashSet();
                var evaluations = school.Evaluations
                    .Where(v => v.TenantId == student.TenantId && (usedEvaluations.Contains(v.Id)
                        || ((v.AcademicPeriodId == null || v.AcademicPeriodId == p.Id) && (v.LessonId == null || lessons.Any(l => l.Id == v.LessonId)))))
                    .OrderBy(v => v.Id);
                return new
                {
                    academicPeriod = new Pair(p.Name, p.Id),
                    gradePeriods = school.GradePeriods.Where(g => g.AcademicPeriodId == p.Id).OrderBy(g => g.Start).Select(g => new Pair(g.Name, g.Id)).ToList(),
                    lessons = lessons.Select(l => new Pair(l.Name, l.Id)).ToList(),
                    evaluations = evaluations.Select(v => new Pair(v.Title, v.Id)).ToList()
                };
            }).ToList();
            return Api.Ok(new { items });
        });

        app.MapGet(Mobile + "GetStudentGrade", (HttpContext ctx) =>
        {
            var input = Api.Query<GradeInput>(ctx);
            var student = Auth.ReadableStudent(ctx, school, input.StudentId);
            var items = school.Grades
                .Where(g => g.StudentId == student.Id && g.TenantId == student.TenantId
                    && (input.AcademicPeriodId <= 0 || g.AcademicPeriodId == input.AcademicPeriodId)
                    && (input.GradePeriodId <= 0 || g.GradePeriodId == input.GradePeriodId)
                    && (input.EvaluationId <= 0 || g.EvaluationId == input.EvaluationId)
                    && (input.LessonId <= 0 || g.LessonId == input.LessonId))
                .OrderByDescending(g => g.EvaluationDate).ThenByDescending(g => g.GradeDate)
                .Select(g =>
                {
                    var evaluation = school.Evaluations.FirstOrDefault(v => v.Id == g.EvaluationId);
                    var teacher = school.Teachers.FirstOrDefault(t => t.Id == g.TeacherId);
                    return new
                    {
                        lessonName = school.Lessons.FirstOrDefault(l => l.Id == g.LessonId)?.Name,
                        evaluationName = evaluation?.Title,
                        evaluationTypeMax = evaluation?.EvaluationTypeId == 1 ? evaluation.MaxEvaluation : null,
                        gradeValue = g.GradeValue,
                        evaluationDate = g.EvaluationDate,
                        gradeDate = g.GradeDate,
                        teacherFirstName = teacher?.FirstName,
                        teacherLastName = teacher?.LastName,
                        teacherPictureId = teacher?.PictureId,
                        gradeNotes = g.Notes,
                        academicPeriodName = school.AcademicPeriods.FirstOrDefault(p => p.Id == g.AcademicPeriodId)?.Name,
                        gradePeriodName = school.GradePeriods.FirstOrDefault(p => p.Id == g.GradePeriodId)?.Name,
                        evaluationTypeId = evaluation?.EvaluationTypeId ?? 0
                    };
                })
                .ToList();
            return Api.Ok(new { items });
        });

        app.MapGet(Mobile + "GetStudentAbsenceFilters", (HttpContext ctx) =>
        {
            var input = Api.Query<StudentInput>(ctx);
            var student = Auth.ReadableStudent(ctx, school, input.StudentId);
            var types = school.AbsenceTypes.Where(t => t.TenantId == student.TenantId).OrderBy(t => t.Id).Select(t => new Pair(t.Name, t.Id)).ToList();
            var items = PeriodsOf(school, student).Select(p => new
            {
                academicPeriod = new Pair(p.Name, p.Id),
                lessons = LessonsOf(school, student, p.Id).Select(l => new Pair(l.Name, l.Id)).ToList(),
                absenceTypes = types
            }).ToList();
            return Api.Ok(new { items });
        });

        app.MapGet(Mobile + "GetStudentAbsence", (HttpContext ctx) =>
        {
            var input = Api.Query<AbsenceInput>(ctx);
            var student = Auth.ReadableStudent(ctx, school, input.StudentId);
            var items = school.Absences
                .Where(a => a.StudentId == student.Id && (input.AbsenceTypeId <= 0 || a.AbsenceTypeId == input.AbsenceTypeId))
                .Select(a => (Absence: a, Entry: school.DiaryEntries.FirstOrDefault(e => e.Id == a.DiaryEntryId)))
                .Where(x => x.Entry != null && x.Entry.TenantId == student.TenantId
                    && (input.AcademicPeriodId <= 0 || x.Entry.AcademicPeriodId == input.AcademicPeriodId)
                    && (input.LessonId <= 0 || x.Entry.LessonId == input.LessonId))
                .OrderByDescending(x => School.StartOf(x.Entry))
                .Select(x => new
                {
                    id = x.Absence.Id,
                    absenseDate = x.Entry.Date,
                    absenseTimeFrom = School.StartOf(x.Entry),
                    absenseTimeTo = School.EndOf(x.Entry),
                    absenceTypeId = x.Absence.AbsenceTypeId,
                    absenceType = school.AbsenceTypes.FirstOrDefault(t => t.Id == x.Absence.AbsenceTypeId)?.Name,
                    absenceHours = x.Absence.Hours,
                    lessonName = school.Lessons.FirstOrDefault(l => l.Id == x.Entry.LessonId)?.Name
                })
                .ToList();
            return Api.Bare(new { items });
        });

        app.MapGet(Mobile + "GetEntityDiary", (HttpContext ctx) =>
        {
            var input = Api.Query<EntityDiaryInput>(ctx);
            var user = Auth.RequireUser(ctx, school);
            IEnumerable<DiaryEntry> entries;
            if (input.EntityType == 1)
            {
                var courseIds = school.CourseIdsOf(Auth.ReadableStudent(ctx, school, input.EntityId));
                entries = school.DiaryEntries.Where(e => courseIds.Contains(e.CourseId));
            }
            else if (input.EntityType == 2)
            {
                Auth.OwnTeacher(ctx, school, input.EntityId);
                entries = school.DiaryEntries.Where(e => e.TeacherId == input.EntityId);
            }
            else throw new ApiException(400, "EntityType must be 1 (student) or 2 (teacher)");
            var items = entries
                .Where(e => e.TenantId == user.TenantId
                    && (input.AcademicPeriodId <= 0 || e.AcademicPeriodId == input.AcademicPeriodId)
                    && (input.Year <= 0 || e.Date.Year == input.Year)
                    && (input.Month <= 0 || e.Date.Month == input.Month))
                .Select(e => e.Date).Distinct().Order()
                .Select(d => new { diaryDate = d })
                .ToList();
            return Api.Ok(new { items });
        });
    }

    /// <summary>The periods the student is enrolled in, and the current one, newest first.</summary>
    static List<AcademicPeriod> PeriodsOf(School school, Student student)
    {
        var courseIds = school.CourseIdsOf(student);
        var current = school.CurrentPeriod(student.TenantId);
        return school.AcademicPeriods
            .Where(p => p.TenantId == student.TenantId
                && (p == current || school.Courses.Any(c => c.AcademicPeriodId == p.Id && courseIds.Contains(c.Id))))
            .OrderByDescending(p => p.Start)
            .ToList();
    }

    /// <summary>The lessons taught, held or graded in the student's courses of the period, by name.</summary>
    static List<Lesson> LessonsOf(School school, Student student, int academicPeriodId)
    {
        var courseIds = school.CoursesOf(student, academicPeriodId).Select(c => c.Id).ToHashSet();
        var lessonIds = school.TeachingAssignments.Where(t => courseIds.Contains(t.CourseId)).Select(t => t.LessonId)
            .Concat(school.DiaryEntries.Where(e => courseIds.Contains(e.CourseId)).Select(e => e.LessonId))
            .Concat(school.Grades.Where(g => g.StudentId == student.Id && g.AcademicPeriodId == academicPeriodId).Select(g => g.LessonId))
            .ToHashSet();
        return school.Lessons.Where(l => lessonIds.Contains(l.Id)).OrderBy(l => l.Name).ToList();
    }
}
