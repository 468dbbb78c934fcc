/*
 * Checks the dashboard for each role. For all roles: the header, and the strip of unread
 * notifications that open or are dismissed. For a teacher: the month's hours and the lesson cards
 * that open the day and the lesson. For a student: the class and group line. For a parent: one
 * card per child whose buttons open that child's pages. It also checks the profile photo uploaded
 * from the gallery, shrunk and kept across restarts, and that a failed upload is not shown. Checks
 * mix the screen's text with values read from DashboardViewModel and from the server's School
 * model.
 */
using Microsoft.Extensions.DependencyInjection;
using RenriRen.Host;
using RenriRen.Server;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.Dashboard.View;
using RenriRen.Shared.Area.Dashboard.ViewModel;
using RenriRen.Shared.Area.Notifications.View;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Area.Teacher.ViewModel;
using SkiaSharp;
using Syncfusion.Maui.Core;

namespace RenriRen.Tests;

public class DashboardTests
{
    const string Teacher = "100110001", Student = "100120001", Parent = "100130001";

    static DashboardViewModel Dashboard(Phone phone) => (DashboardViewModel)Assert.IsType<DashboardView>(phone.Page).BindingContext;

    [Fact]
    public async Task J9_TheHeaderShowsSchoolAndUserAndTheStripOpensAndDismissesUnreadNotifications()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        var screen = phone.LogIn(Student, "Student#1");
        var dashboard = Dashboard(phone);
        Assert.NotNull(dashboard.Logo);
        Assert.NotNull(dashboard.Photo);
        Assert.Contains("Μαρία Αντωνίου", screen);
        Assert.Contains("Οδηγίες μαθήματος", screen);

        phone.Tap("Οδηγίες μαθήματος");
        Assert.IsType<NotificationDetailedView>(phone.Page);
        // Going back returns to the dashboard without the notification just read, so opening it
        // removed it from the unread strip.
        screen = phone.Screen.Command("back");
        Assert.DoesNotContain("Οδηγίες μαθήματος", screen);

        screen = phone.TapAfter("Νέα απουσία", 1); // its X
        Assert.DoesNotContain("Νέα απουσία", screen);
        Assert.False(dashboard.HasNotifications);

        // Both were marked read on the server.
        phone = Phone.Start(keepSession: true);
        Assert.Empty(Dashboard(phone).Notifications);
    }

    [Fact]
    public async Task J10_TheTeachersDashboardShowsTheMonthsHoursAndItsCardsOpenTheDayAndTheLesson()
    {
        await using var server = await TestServer.StartAsync();
        var school = server.Services.GetRequiredService<School>();
        var phone = Phone.Start();
        var screen = phone.LogIn(Teacher, "Teacher#1");
        // The expected hour count comes from the server's School model rather than a written
        // number, so it matches whatever the data gives at run time.
        Assert.Contains($": {school.TeacherHoursThisMonth(1, 2)}", screen);

        phone.Tap("ImageButton_Tapped"); // the date of the first card, today's
        Assert.IsType<DiaryView>(phone.Page);
        Assert.Equal(DateTime.Today, ((DiaryViewModel)phone.Page.BindingContext).Date.Date);

        phone.Tap("DashboardButtonClicked");
        // The card's text shows start and end separated by a bar; the detail page shows the same
        // times as a range.
        phone.Tap("10:15 | 11:00");
        Assert.IsType<DiaryDetailedView>(phone.Page);
        Assert.Contains("10:15 - 11:00", phone.Show());
    }

    [Fact]
    public async Task J11_TheStudentsDashboardShowsClassAndGroupAndTheirLessonCards()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        var screen = phone.LogIn(Student, "Student#1");
        Assert.Contains("Β' Λυκείου - Θετικών Σπουδών - Β1", screen);
        Assert.Contains("09:10 | 09:55 | Νεοελληνική Γλώσσα", screen);
        Assert.DoesNotContain("Πληροφορική", screen); // a lesson of Β2 only

        phone.Tap("ImageButton_Tapped");
        Assert.IsType<DiaryParentAndStudentView>(phone.Page);
    }

    [Fact]
    public async Task J12_AChildsCardOpensThatChildsDiaryGradesAndAbsences()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Parent, "Parent#1");

        // The three buttons after the child's name open diary, grades and absences in that order,
        // matched against the array by button - 1. DashboardButtonClicked returns to the dashboard
        // each time so the card can be found again.
        for (var button = 1; button <= 3; button++)
        {
            phone.TapAfter("Νίκος Αντωνίου", button);
            Assert.IsType(new[] { typeof(DiaryParentAndStudentView), typeof(GradesParentAndStudentView), typeof(AbsencesView) }[button - 1], phone.Page);
            Assert.Contains("Νίκος Αντωνίου", phone.Show());
            Assert.DoesNotContain("Μαρία Αντωνίου", phone.Show());
            phone.Tap("DashboardButtonClicked");
        }
    }

    [Fact]
    public async Task EachChildsCardShowsThePhotoThatArrivesAfterIt()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Parent, "Parent#1");

        var avatars = phone.Page.GetVisualTreeDescendants().OfType<SfAvatarView>().ToList();
        Assert.Equal(3, avatars.Count); // the parent's, who has no photo, and the two children's
        Assert.Equal(2, avatars.Count(a => a.ImageSource != null));
    }

    [Fact]
    public async Task J13_APhotoFromTheGalleryIsUploadedShrunkAndShownAgainAfterARestart()
    {
        await using var server = await TestServer.StartAsync();
        var school = server.Services.GetRequiredService<School>();
        var file = Path.Combine(Directory.CreateTempSubdirectory("renriren-photo").FullName, "me.png");
        // A 600 by 300 picture has a 2:1 ratio, so the stored copy is expected at 256 by 128 (256
        // / 2 = 128), with the width shrunk and the ratio kept.
        using (var bitmap = new SKBitmap(600, 300))
        {
            bitmap.Erase(SKColors.Red);
            File.WriteAllBytes(file, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }
        var phone = Phone.Start();
        // "ΑΑ" is the avatar's text while the parent has no photo; its absence later shows the
        // photo took its place.
        Assert.Contains("ΑΑ | EDIT", phone.LogIn(Parent, "Parent#1"));

        phone.Tap("EDIT");
        phone.Tap("PickFromGallery");
        phone.Type("file path", file);
        phone.TapAfter("file path", 1); // the dialog's OK (the path itself may hold "ok")
        // The upload runs on after the popup closes (the app does not await it).
        for (var i = 0; i < 100 && Dashboard(phone).Photo == null; i++)
            Thread.Sleep(100);
        Assert.DoesNotContain("ΑΑ", phone.Show());
        Assert.NotNull(Dashboard(phone).Photo);
        Assert.Null(Phone.TopPopup()); // the chooser has closed

        // The stored bytes are read back from the server's School model, so the size check is on
        // what was uploaded, not on what the app shows.
        var stored = school.Binary(school.Users.Single(u => u.UserName == Parent).ProfilePictureId!.Value, 1);
        using (var picture = SKBitmap.Decode(stored.Bytes))
            Assert.Equal((256, 128), (picture.Width, picture.Height));

        // After a restart with the saved session, the photo still shows without a new upload, so
        // it is fetched again from the server.
        phone = Phone.Start(keepSession: true);
        Assert.DoesNotContain("ΑΑ", phone.Show());
        Assert.NotNull(Dashboard(phone).Photo);
    }

    [Fact]
    public async Task APhotoThatCouldNotBeUploadedIsNotShown()
    {
        // No await using here: the test disposes the server itself before confirming the picked
        // file, so the upload meets a closed connection.
        var server = await TestServer.StartAsync();
        var file = Path.Combine(Directory.CreateTempSubdirectory("renriren-photo").FullName, "me.png");
        using (var bitmap = new SKBitmap(60, 30))
            File.WriteAllBytes(file, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        var phone = Phone.Start();
        phone.LogIn(Parent, "Parent#1");
        phone.Tap("EDIT");
        phone.Tap("PickFromGallery");
        phone.Type("file path", file);
        await server.DisposeAsync(); // the connection is lost

        phone.TapAfter("file path", 1);
        // The photo stays null, so the app sets it only after a successful upload.
        Assert.Null(Dashboard(phone).Photo);
    }
}
