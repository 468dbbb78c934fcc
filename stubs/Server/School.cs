// Stand-in for the school's server (not the real one): the school's data, loaded from the data file into memory.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RenriRen.Server;

/// <summary>
/// Everything the server knows. Dates in the file are day offsets from today (and "HH:mm" times);
/// Load turns them into dates, so the data never goes stale. Writes stay in memory.
/// </summary>
public class School
{
    public Settings Settings { get; set; } = new();
    public ApplicationInfo Application { get; set; } = new();
    public List<Tenant> Tenants { get; set; } = new();
    public List<BinaryObject> BinaryObjects { get; set; } = new();
    public List<User> Users { get; set; } = new();
    public List<Teacher> Teachers { get; set; } = new();
    public List<Student> Students { get; set; } = new();
    public List<Parent> Parents { get; set; } = new();
    public List<ParentStudent> ParentStudents { get; set; } = new();
    public List<AcademicPeriod> AcademicPeriods { get; set; } = new();
    public List<GradePeriod> GradePeriods { get; set; } = new();
    public List<Lesson> Lessons { get; set; } = new();
    public List<Course> Courses { get; set; } = new();
    public List<Enrollment> Enrollments { get; set; } = new();
    public List<TeachingAssignment> TeachingAssignments { get; set; } = new();
    public List<Evaluation> Evaluations { get; set; } = new();
    public List<AbsenceType> AbsenceTypes { get; set; } = new();
    public List<DiaryEntry> DiaryEntries { get; set; } = new();
    public List<Absence> Absences { get; set; } = new();
    public List<Grade> Grades { get; set; } = new();
    public List<Notification> Notifications { get; set; } = new();
    public List<Announcement> Announcements { get; set; } = new();
    public List<PushRegistration> PushRegistrations { get; set; } = new();
    /// <summary>Texts of the localization source "PelsaNia", per language ("el", "en").</summary>
    public Dictionary<string, Dictionary<string, string>> Texts { get; set; } = new();

    /// <summary>Server-local clock, without a kind, so it is written to clients without an offset.</summary>
    public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    public static DateTime Today => Now.Date;
    public static TimeSpan Time(string hhmm) => TimeSpan.ParseExact(hhmm ?? "00:00", @"hh\:mm", CultureInfo.InvariantCulture);
    static DateTime At(int day, string hhmm = null) => Today.AddDays(day) + Time(hhmm);

    public static School Load(string path)
    {
        var options = new JsonSerializerOptions(Api.Json) { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        var school = JsonSerializer.Deserialize<School>(File.ReadAllText(path), options);
        foreach (var p in school.AcademicPeriods)
        {
            (p.Start, p.End) = (At(p.StartDay), At(p.EndDay));
            p.Name ??= p.Start.Year == p.End.Year ? $"{p.Start.Year}" : $"{p.Start.Year}-{p.End.Year}";
        }
        foreach (var g in school.GradePeriods) (g.Start, g.End) = (At(g.StartDay), At(g.EndDay));
        foreach (var e in school.DiaryEntries) e.Date = At(e.Day);
        foreach (var g in school.Grades) (g.EvaluationDate, g.GradeDate) = (At(g.EvaluationDay), At(g.GradeDay, g.GradeTime));
        foreach (var n in school.Notifications) n.NotificationDate = At(n.Day, n.Time);
        foreach (var a in school.Announcements) a.CreatedDate = At(a.Day, a.Time);
        return school;
    }

    public static int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty().Max() + 1;

    public Tenant Tenant(int id) => Tenants.FirstOrDefault(t => t.Id == id);
    public Tenant TenantByName(string name) => Tenants.FirstOrDefault(t => string.Equals(t.TenancyName, name, StringComparison.OrdinalIgnoreCase));
    public User User(long id) => Users.FirstOrDefault(u => u.Id == id);

    public User UserByName(int tenantId, string nameOrEmail) => Users.FirstOrDefault(u => u.TenantId == tenantId
        && (string.Equals(u.UserName, nameOrEmail, StringComparison.OrdinalIgnoreCase)
            || string.Equals(u.EmailAddress, nameOrEmail, StringComparison.OrdinalIgnoreCase)));

    public Teacher TeacherOf(User user) => Teachers.FirstOrDefault(t => t.UserId == user.Id);
    public Student StudentOf(User user) => Students.FirstOrDefault(s => s.UserId == user.Id);
    public Parent ParentOf(User user) => Parents.FirstOrDefault(p => p.UserId == user.Id);
    public IEnumerable<Person> PersonsOf(User user) => new Person[] { TeacherOf(user), StudentOf(user), ParentOf(user) }.Where(p => p != null);

    public AcademicPeriod CurrentPeriod(int tenantId) =>
        AcademicPeriods.FirstOrDefault(p => p.TenantId == tenantId && p.Start <= Today && Today <= p.End);

    public HashSet<int> CourseIdsOf(Student student) =>
        Enrollments.Where(e => e.StudentId == student.Id).Select(e => e.CourseId).ToHashSet();

    public IEnumerable<Course> CoursesOf(Student student, int academicPeriodId) =>
        Courses.Where(c => c.AcademicPeriodId == academicPeriodId && Enrollments.Any(e => e.CourseId == c.Id && e.StudentId == student.Id));

    public BinaryObject Binary(Guid id, int tenantId) => BinaryObjects.FirstOrDefault(b => b.Id == id && b.TenantId == tenantId);

    public static DateTime StartOf(DiaryEntry e) => e.Date + Time(e.Start);
    public static DateTime EndOf(DiaryEntry e) => e.Date + Time(e.End);

    /// <summary>Hours of the teacher's lessons in the period this calendar month that were held and have ended.</summary>
    public decimal TeacherHoursThisMonth(int teacherId, int academicPeriodId)
    {
        var now = Now;
        var minutes = DiaryEntries
            .Where(e => e.TeacherId == teacherId && e.AcademicPeriodId == academicPeriodId && !e.IsCancelled
                && e.Date.Year == now.Year && e.Date.Month == now.Month && EndOf(e) <= now)
            .Sum(e => (EndOf(e) - StartOf(e)).TotalMinutes);
        return Math.Round((decimal)minutes / 60, 1);
    }
}

public class Settings
{
    public string TokenKey { get; set; }
    /// <summary>Token lifetimes; null means the app's own (1 day, 365 days).</summary>
    public int? AccessTokenSeconds { get; set; }
    public int? RefreshTokenSeconds { get; set; }
}

public class ApplicationInfo
{
    public string Version { get; set; }
    public DateTime ReleaseDate { get; set; }
}

public class Tenant
{
    public int Id { get; set; }
    public string TenancyName { get; set; }
    public string Name { get; set; }
    public bool IsActive { get; set; }
    public string DefaultLanguage { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string Address { get; set; }
    public string Url { get; set; }
    public string Terms { get; set; }
    public string PrivacyPolicy { get; set; }
    public Guid? LogoId { get; set; }
}

/// <summary>Logo, photos, profile pictures and lesson PDFs, all fetched by id.</summary>
public class BinaryObject
{
    public Guid Id { get; set; }
    public int TenantId { get; set; }
    public string ContentType { get; set; }
    public string FileName { get; set; }
    public byte[] Bytes { get; set; }
}

public class User
{
    public long Id { get; set; }
    public int TenantId { get; set; }
    public string UserName { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string EmailAddress { get; set; }
    /// <summary>Kept plainly in this stand-in; null until the user registers.</summary>
    public string Password { get; set; }
    public string ActivationCode { get; set; }
    /// <summary>"teacher", "parent" or "student".</summary>
    public string Role { get; set; }
    public string Language { get; set; }
    public bool IsActive { get; set; }
    public bool ShouldChangePassword { get; set; }
    public string PasswordResetCode { get; set; }
    public Guid? ProfilePictureId { get; set; }
}

public class Person
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public long UserId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public Guid? PictureId { get; set; }
}

public class Teacher : Person { }
public class Student : Person { }
public class Parent : Person { }

public class ParentStudent
{
    public int ParentId { get; set; }
    public int StudentId { get; set; }
}

public class AcademicPeriod
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    /// <summary>When null, the years it spans, e.g. "2025-2026".</summary>
    public string Name { get; set; }
    public int StartDay { get; set; }
    public int EndDay { get; set; }
    [JsonIgnore] public DateTime Start { get; set; }
    [JsonIgnore] public DateTime End { get; set; }
}

public class GradePeriod
{
    public int Id { get; set; }
    public int AcademicPeriodId { get; set; }
    public string Name { get; set; }
    public int StartDay { get; set; }
    public int EndDay { get; set; }
    [JsonIgnore] public DateTime Start { get; set; }
    [JsonIgnore] public DateTime End { get; set; }
}

public class Lesson
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public string Name { get; set; }
    public string LessonType { get; set; }
}

public class Course
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public int AcademicPeriodId { get; set; }
    public string Name { get; set; }
    public string EducationClassDirection { get; set; }
}

public class Enrollment
{
    public int CourseId { get; set; }
    public int StudentId { get; set; }
}

public class TeachingAssignment
{
    public int TeacherId { get; set; }
    public int CourseId { get; set; }
    public int LessonId { get; set; }
    public int AcademicPeriodId { get; set; }
}

/// <summary>Type 1 numeric up to MaxEvaluation, 2 one of EvalParameters, 3 notes only. Null period or lesson: offered for all.</summary>
public class Evaluation
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public int? AcademicPeriodId { get; set; }
    public int? LessonId { get; set; }
    public string Title { get; set; }
    public int EvaluationTypeId { get; set; }
    public int? MaxEvaluation { get; set; }
    public bool IsRepeat { get; set; }
    public List<EvalParameter> EvalParameters { get; set; } = new();
}

public class EvalParameter
{
    public int Id { get; set; }
    public string Abbreviation { get; set; }
    public bool Pass { get; set; }
    public int DisplayOrder { get; set; }
}

public class AbsenceType
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public string Name { get; set; }
}

/// <summary>One lesson session; Start and End are "HH:mm".</summary>
public class DiaryEntry
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int CourseId { get; set; }
    public int LessonId { get; set; }
    public int TeacherId { get; set; }
    public int Day { get; set; }
    [JsonIgnore] public DateTime Date { get; set; }
    public string Start { get; set; }
    public string End { get; set; }
    public string ClassRoom { get; set; }
    public bool IsCancelled { get; set; }
    public string LiveParameters { get; set; }
    public string LessonNotes { get; set; }
    public string LessonVideo { get; set; }
    public Guid? LessonPdfId { get; set; }
    public bool AbsencesSubmitted { get; set; }
}

public class Absence
{
    public int Id { get; set; }
    public int DiaryEntryId { get; set; }
    public int StudentId { get; set; }
    public int AbsenceTypeId { get; set; }
    public decimal Hours { get; set; }
}

public class Grade
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public int StudentId { get; set; }
    public int CourseId { get; set; }
    public int LessonId { get; set; }
    public int TeacherId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int GradePeriodId { get; set; }
    public int EvaluationId { get; set; }
    public int EvaluationDay { get; set; }
    public int GradeDay { get; set; }
    public string GradeTime { get; set; }
    [JsonIgnore] public DateTime EvaluationDate { get; set; }
    [JsonIgnore] public DateTime GradeDate { get; set; }
    public string GradeValue { get; set; }
    public string Notes { get; set; }
    public int Effort { get; set; }
}

public class Notification
{
    public long Id { get; set; }
    public long UserId { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public int Day { get; set; }
    public string Time { get; set; }
    [JsonIgnore] public DateTime NotificationDate { get; set; }
    public bool IsRead { get; set; }
    public bool IsDeleted { get; set; }
}

public class Announcement
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public int Day { get; set; }
    public string Time { get; set; }
    [JsonIgnore] public DateTime CreatedDate { get; set; }
}

public class PushRegistration
{
    public string DeviceId { get; set; }
    public long UserId { get; set; }
    public string Token { get; set; }
    public string DevicePlatform { get; set; }
    public bool IsLoggedIn { get; set; }
    public DateTime Created { get; set; }
    public DateTime Updated { get; set; }
}
