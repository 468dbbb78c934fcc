/*
 * End-to-end tests of a student's diary notes and photos for one day: each starts the in-process
 * server and a freshly installed app, logs in a student and drives the diary by tapping and
 * typing. The app's database writes are not awaited, so each test polls for the row before going
 * on, then checks that another day picked in the calendar lacks the entry.
 */
using RenriRen.Shared;
using RenriRen.Shared.Area.Courses.View;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Models.Database;
using SkiaSharp;
using SQLite;

namespace RenriRen.Tests;

public class DayNotesTests
{
    const string Student = "100120001";

    /// <summary>Waits for the app's write to the local database, which runs on after the tap (the app does not await it).</summary>
    static async Task WaitForRowAsync<T>() where T : new()
    {
        var db = new SQLiteAsyncConnection(Constants.DatabasePath);
        // Polls every 100 ms at most 100 times (about ten seconds), then returns quietly; a
        // missing row then shows up in the assertions that follow.
        for (var i = 0; i < 100 && await db.Table<T>().CountAsync() == 0; i++)
            await Task.Delay(100);
    }

    /// <summary>Picks another day of the month in the diary's calendar (a two-digit day, so its number is found only once).</summary>
    static string PickAnotherDay(Phone phone)
    {
        phone.Tap("new_diary_icon");
        // On the 20th it picks the 21st, otherwise the 20th, so the picked day always differs from
        // today.
        return phone.Tap(DateTime.Today.Day == 20 ? "21" : "20");
    }

    [Fact]
    public async Task J21_ADayNoteWrittenFromTheDiaryIsThereOnThatDayAfterARestart()
    {
        await using var server = await TestServer.StartAsync();
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        phone.Tap("DiaryViewClicked");
        phone.Tap("DayNotes");
        phone.Type("TypeSomething", "Bring the compass");
        phone.Tap("Save");
        await WaitForRowAsync<DayNoteDbModel>();

        // keepSession keeps the local database, so the restarted app opens the diary without a new
        // login.
        phone = Phone.Start(keepSession: true);
        phone.Tap("DiaryViewClicked");
        Assert.IsType<DiaryParentAndStudentView>(phone.Page);
        Assert.Contains("TypeSomething: Bring the compass", phone.Tap("DayNotes"));
        phone.Tap("Cancel");

        // Another day has a note of its own.
        PickAnotherDay(phone);
        Assert.DoesNotContain("Bring the compass", phone.Tap("DayNotes"));
    }

    [Fact]
    public async Task J22_APhotoAddedToADayIsListedForThatDayAndOpensWhole()
    {
        await using var server = await TestServer.StartAsync();
        // A 60 by 40 blue PNG in a fresh temp folder serves as the gallery pick.
        var file = Path.Combine(Directory.CreateTempSubdirectory("renriren-day-photo").FullName, "board.png");
        using (var bitmap = new SKBitmap(60, 40))
        {
            bitmap.Erase(SKColors.Blue);
            File.WriteAllBytes(file, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }
        var phone = Phone.Start();
        phone.LogIn(Student, "Student#1");
        phone.Tap("DiaryViewClicked");
        phone.Tap("DayPhotos");
        Assert.IsType<DayPhotosView>(phone.Page);
        phone.Tap("PickFromGallery");
        phone.Type("file path", file);
        // The line right after the file path field is the tap that confirms the pick.
        phone.TapAfter("file path", 1);
        await WaitForRowAsync<DayPhotoDbModel>();

        // A listed photo shows its path in brackets; tapping it opens a popup with the whole
        // photo.
        var screen = phone.Tap($"({file})");
        Assert.Contains($"(photo {file})", screen);
        Assert.IsType<PopupContentView>(Phone.TopPopup());
        // Closes the photo popup before leaving the photos page.
        phone.Screen.Command("back");

        // Another day has no photos.
        phone.Tap("OnBackIconClicked");
        PickAnotherDay(phone);
        Assert.DoesNotContain(file, phone.Tap("DayPhotos"));
    }
}
