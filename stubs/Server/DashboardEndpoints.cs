// Stand-in for the school's server (not the real one): the Mobile endpoints of the dashboard, the menu pages and the notifications tab.
namespace RenriRen.Server;

public static class DashboardEndpoints
{
    const string Mobile = "api/services/app/Mobile/";

    /// <summary>The app's DiaryState.</summary>
    internal const int Scheduled = 10, Completed = 20, Cancelled = 30, InProgress = 40;

    /// <summary>
    /// The fields of the app's StudentDiaryItem and TeacherDiaryItem (the two are alike). The per-day diaries
    /// (GetStudentDiary, GetTeacherDiary) must give these same values for the same entry, because the app
    /// matches a dashboard card to the day's lesson on them.
    /// </summary>
    internal record DiaryItem(string LessonName, string LessonType, int LessonState, string LessonStart, string LessonEnd,
        string ClassRoom, string Course, string LiveParameters, bool HasLive);

    class StudentDashboardInput
    {
        public int StudentId { get; set; }
        public int AcademicPeriodId { get; set; }
    }

    class TeacherDashboardInput
    {
        public int TeacherId { get; set; }
        public int AcademicPeriodId { get; set; }
    }

    class ParentStudentInput
    {
        public int ParentId { get; set; }
        public int AcademicPeriodId { get; set; }
    }

    class TenantInput { public int TenantId { get; set; } }

    class IdInput { public string Id { get; set; } }

    class UserIdInput { public long UserId { get; set; } }

    class UserInput { public long Id { get; set; } }

    class SetNotificationInput
    {
        public long UserId { get; set; }
        public long NotificationId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsRead { get; set; }
    }

    /// <summary>From the entry's cancellation and the server clock.</summary>
    internal static int LessonState(DiaryEntry e)
    {
        var now = School.Now;
        if (e.IsCancelled) return Cancelled;
        if (now < School.StartOf(e)) return Scheduled;
        return now <= School.EndOf(e) ? InProgress : Completed;
    }

    /// <summary>One entry as a diary list shows it, to its teacher and to its students alike.</summary>
    internal static DiaryItem Item(School school, DiaryEntry e)
    {
        var lesson = school.Lessons.FirstOrDefault(l => l.Id == e.LessonId);
        var course = school.Courses.FirstOrDefault(c => c.Id == e.CourseId);
        return new DiaryItem(lesson?.Name, lesson?.LessonType, LessonState(e), e.Start, e.End,
            e.ClassRoom, course?.Name, e.LiveParameters, !string.IsNullOrEmpty(e.LiveParameters));
    }

    public static void Map(WebApplication app, School school)
    {
        app.MapGet(Mobile + "GetStudentDashboardDiary", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<StudentDashboardInput>(ctx);
            var courseIds = school.CourseIdsOf(Auth.ReadableStudent(ctx, school, input.StudentId));
            var entries = Upcoming(school, user, input.AcademicPeriodId).Where(e => courseIds.Contains(e.CourseId));
            return Api.Ok(Days(entries, e => Item(school, e)));
        });

        app.MapGet(Mobile + "GetTeacherDashboardDiary", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<TeacherDashboardInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            var entries = Upcoming(school, user, input.AcademicPeriodId).Where(e => e.TeacherId == teacher.Id);
            return Api.Ok(Days(entries, e => Item(school, e)));
        });

        app.MapGet(Mobile + "GetTeacherCurrentMonthHours", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<TeacherDashboardInput>(ctx);
            var teacher = Auth.OwnTeacher(ctx, school, input.TeacherId);
            return Api.Ok(school.TeacherHoursThisMonth(teacher.Id, PeriodId(school, user, input.AcademicPeriodId)));
        });

        app.MapGet(Mobile + "GetParentStudents", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<ParentStudentInput>(ctx);
            var parent = school.ParentOf(user);
            if (parent == null || parent.Id != input.ParentId) throw new ApiException(403, "You can only see your own children");
            var periodId = PeriodId(school, user, input.AcademicPeriodId);
            var children = school.ParentStudents.Where(ps => ps.ParentId == parent.Id)
                .Select(ps => school.Students.FirstOrDefault(s => s.Id == ps.StudentId))
                .Where(s => s != null && (input.AcademicPeriodId == 0 || school.CoursesOf(s, input.AcademicPeriodId).Any()))
                .OrderBy(s => s.FirstName).ThenBy(s => s.Id)
                .Select(s =>
                {
                    var courses = school.CoursesOf(s, periodId).ToList();
                    return new
                    {
                        studentId = s.Id,
                        studentFirstName = s.FirstName,
                        studentLastName = s.LastName,
                        studentImageId = s.PictureId,
                        educationClass = courses.FirstOrDefault()?.EducationClassDirection,
                        course = courses.Count > 0 ? string.Join(", ", courses.Select(c => c.Name)) : null
                    };
                });
            return Api.Ok(new { items = children.ToList() });
        });

        app.MapGet(Mobile + "GetAnnouncements", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var announcements = school.Announcements.Where(a => a.TenantId == user.TenantId)
                .OrderByDescending(a => a.CreatedDate).ThenByDescending(a => a.Id)
                .Select(a => new { id = a.Id, createdDate = a.CreatedDate, title = a.Title, body = a.Body });
            return Api.Ok(new { items = announcements.ToList() });
        });

        app.MapGet(Mobile + "GetOrganizationData", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<TenantInput>(ctx);
            if (input.TenantId != 0 && input.TenantId != user.TenantId) throw new ApiException(403, "You can only see your own school");
            var tenant = school.Tenant(user.TenantId);
            return Api.Ok(new
            {
                name = tenant.Name,
                phone = tenant.Phone,
                email = tenant.Email,
                address = tenant.Address,
                url = tenant.Url,
                terms = tenant.Terms,
                privacyPolicy = tenant.PrivacyPolicy,
                logoId = tenant.LogoId
            });
        });

        app.MapGet(Mobile + "GetOrganizationPictureById", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<IdInput>(ctx);
            var picture = Guid.TryParse(input.Id, out var id) ? school.Binary(id, user.TenantId) : null;
            return Api.Ok(new { organizationPicture = picture == null ? "" : Convert.ToBase64String(picture.Bytes) });
        });

        app.MapGet(Mobile + "GetUserInfo", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<UserIdInput>(ctx);
            if (input.UserId != 0 && input.UserId != user.Id) throw new ApiException(403, "You can only see your own information");
            var period = school.CurrentPeriod(user.TenantId);
            var student = school.StudentOf(user);
            var courses = student != null && period != null ? school.CoursesOf(student, period.Id).ToList() : [];
            return Api.Ok(new
            {
                course = courses.Count > 0 ? string.Join(", ", courses.Select(c => c.Name)) : null,
                educationClassDirection = courses.FirstOrDefault()?.EducationClassDirection,
                currentAcademicPeriodId = period?.Id ?? 0,
                currentAcademicPeriodName = period?.Name
            });
        });

        app.MapGet(Mobile + "GetUserNotifications", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = Api.Query<UserInput>(ctx);
            if (input.Id != 0 && input.Id != user.Id) throw new ApiException(403, "You can only see your own notifications");
            var notifications = school.Notifications.Where(n => n.UserId == user.Id && !n.IsDeleted)
                .OrderByDescending(n => n.NotificationDate).ThenByDescending(n => n.Id)
                .Select(n => new { id = n.Id, title = n.Title, body = n.Body, notificationDate = n.NotificationDate, isRead = n.IsRead });
            return Api.Bare(new { items = notifications.ToList() });
        });

        app.MapPost(Mobile + "SetUserNotifications", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = await Api.Body<SetNotificationInput>(ctx);
            if (input.UserId != 0 && input.UserId != user.Id) throw new ApiException(403, "You can only change your own notifications");
            var notification = school.Notifications.FirstOrDefault(n => n.Id == input.NotificationId)
                ?? throw new ApiException(404, "There is no such notification", $"No notification has the id {input.NotificationId}");
            if (notification.UserId != user.Id) throw new ApiException(403, "You can only change your own notifications");
            notification.IsRead = input.IsRead;
            notification.IsDeleted = input.IsDeleted;
            return Api.Ok();
        });
    }

    /// <summary>The given academic period, or the current one for 0.</summary>
    static int PeriodId(School school, User user, int academicPeriodId) =>
        academicPeriodId != 0 ? academicPeriodId : school.CurrentPeriod(user.TenantId)?.Id ?? 0;

    /// <summary>The tenant's entries of the period dated from today to a week from today.</summary>
    static IEnumerable<DiaryEntry> Upcoming(School school, User user, int academicPeriodId)
    {
        var (first, last, periodId) = (School.Today, School.Today.AddDays(7), PeriodId(school, user, academicPeriodId));
        return school.DiaryEntries.Where(e => e.TenantId == user.TenantId && e.AcademicPeriodId == periodId && e.Date >= first && e.Date <= last);
    }

    /// <summary>One item per date, ascending, with that day's entries by start time.</summary>
    static object Days(IEnumerable<DiaryEntry> entries, Func<DiaryEntry, DiaryItem> item) => new
    {
        items = entries.GroupBy(e => e.Date).OrderBy(g => g.Key)
            .Select(g => new { lessonDate = g.Key, diaries = g.OrderBy(School.StartOf).ThenBy(e => e.Id).Select(item).ToList() })
            .ToList()
    };
}
