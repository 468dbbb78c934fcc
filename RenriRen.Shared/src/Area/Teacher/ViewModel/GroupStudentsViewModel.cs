/*
 * Lists the students of one course lesson for the logged-in teacher and opens a student's grades
 * page on tap. OnApplyParameters stores the lesson from a TeacherGroupStudentsParameter.
 * OnNavigatedTo calls LoadDataAsync, which builds the request from the user's teacher id, the
 * current academic period and the lesson's ids, then hands FetchStudents to AsyncRunner.Run.
 * FetchStudents copies each returned student, with grades and absences, into Students and gives
 * each one a photo or initials through SetStudentImageSourceAsync. Tapped passes the chosen
 * student and the lesson on in a StudentDataParameter.
 */
using MvvmHelpers;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Dtos.Profile;
using static RenriRen.Shared.Dtos.TeacherCoursesDto;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui;
using RDC.Maui.Common.Interfaces;
using System;
using System.Windows.Input;

namespace RenriRen.Shared.Area.Teacher.ViewModel;

public class GroupStudentsViewModel : BasePageViewModel
{
    private readonly IMobileAppService MobileAppService;
    private readonly IProfileAppService ProfileAppService;
    /// <summary>
    /// Set from navigation parameters. LoadDataAsync reads its LessonId and CourseId, and Tapped
    /// forwards it to the grades page.
    /// </summary>
    public CourseLesson SelectedGroupLesson { get; set; }
    public ICommand TappedCommand { get; private set; }
    private ObservableRangeCollection<StudentSimpleModel> _Students;
    public ObservableRangeCollection<StudentSimpleModel> Students
    {
        get => _Students;
        set => SetProperty(ref _Students, value);
    }


    public GroupStudentsViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService, IProfileAppService profileAppService) : base(dependencyObj)
    {
        TappedCommand = new MvvmHelpers.Commands.AsyncCommand<object>(Tapped);
        MobileAppService = mobileAppService;
        Students = new ObservableRangeCollection<StudentSimpleModel>();
        ProfileAppService = profileAppService;
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        AsyncRunner.Run(LoadDataAsync());
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);

        if (parameters is null)
        {
            return;
        }

        // Any other parameter type makes this cast throw, and a null parameter keeps the lesson
        // from an earlier visit.
        var parameter = (TeacherGroupStudentsParameter)parameters;
        SelectedGroupLesson = parameter.CourseLesson;
    }

    /// <summary>
    /// Contains no await: it starts FetchStudents through AsyncRunner.Run and completes at once,
    /// before any student is loaded.
    /// </summary>
    public async Task LoadDataAsync()
    {
        var teacherCourseStudentsInput = new TeacherCourseStudentsInput
        {
            TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
            AcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId,
            LessonId = SelectedGroupLesson.LessonId,
            CourseId = SelectedGroupLesson.CourseId
        };
        AsyncRunner.Run(FetchStudents(teacherCourseStudentsInput));
    }

    private async Task FetchStudents(TeacherCourseStudentsInput teacherCourseStudentsInput)
    {
        // A fresh collection replaces the bound one, so the list empties at once and stale
        // students never mix with the new load; a former load still running fills its own.
        var studentList = Students = new ObservableRangeCollection<StudentSimpleModel>();
        // The whole load runs inside SetBusyAsync. An exception reaching the try below is written
        // to the console and not rethrown, so Students keeps the students added before it.
        await SetBusyAsync(async () =>
        {
            try
            {
                await CallWithCallBackAsync(
                async () => { return await MobileAppService.GetTeacherCourseStudents(teacherCourseStudentsInput); },
                async (result) =>
                {
                    // A null result, or one with no items, leaves the fresh list empty.
                    if (result == null)
                    {
                        return;
                    }

                    if (result.Items.Count == 0)
                    {
                        return;
                    }

                    foreach (var item in result.Items)
                    {
                        var courseLessons = item.CourseLessons;
                        // Each entry of CourseLessons is a list of lessons, and only the first
                        // lesson in it supplies students. Two entries therefore give two batches,
                        // both appended to the same list.
                        for (int i = 0; i < courseLessons.Length; i++)
                        {
                            List<CourseLesson> lessons = courseLessons[i];
                            var students = lessons[0].Students;

                            foreach (var student in students)
                            {
                                var studentSimpleModel = new StudentSimpleModel
                                {
                                    StudentFirstName = student.StudentFirstName,
                                    StudentLastName = student.StudentLastName,
                                    StudentPictureId = student.StudentPictureId,
                                    Grades = student.Grades,
                                    Absences = student.Absences
                                };
                                // This is awaited before Add, so pictures load one student at a
                                // time. Each student appears only after its photo or initials are
                                // set, in the order received.
                                await SetStudentImageSourceAsync(studentSimpleModel);
                                studentList.Add(studentSimpleModel);
                            }
                        }
                    }
                    // Raised once all students are added, so bindings on the lesson refresh. It is
                    // not raised when the result is null or has no items.
                    RaisePropertyChanged(() => SelectedGroupLesson);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        });
    }

    private async Task SetStudentImageSourceAsync(StudentSimpleModel studentSimpleModel)
    {
        if(!studentSimpleModel.StudentPictureId.HasValue)
        {
            // Initials are the first character of each name. For example, first name Xy and last
            // name Zw give XZ.
            studentSimpleModel.NameFirstLetters = studentSimpleModel.StudentFirstName.Substring(0, 1) + studentSimpleModel.StudentLastName.Substring(0, 1);
            return;
        }


        // Stays null when the request fails, so the student then gets initials.
        GetProfilePictureOutput photo = null;
        await CallWithCallBackAsync(
        async () => { return await ProfileAppService.GetProfilePictureById(studentSimpleModel.StudentPictureId.Value); },
        async (result) =>
        {
            photo = result;
        });

        if (photo == null)
        {
            studentSimpleModel.NameFirstLetters = studentSimpleModel.StudentFirstName.Substring(0, 1) + studentSimpleModel.StudentLastName.Substring(0, 1);
            return;
        }

        // The picture arrives as Base64 text and is decoded once. The factory wraps the same bytes
        // in a new MemoryStream each time the image source asks for a stream.
        byte[] profilePictureBytes = Convert.FromBase64String(photo.ProfilePicture);
        studentSimpleModel.Photo = ImageSource.FromStream(() => new MemoryStream(profilePictureBytes));
    }

    private async Task Tapped(Object navigationData)
    {
        // A null tap is ignored. Anything else must be a StudentSimpleModel, or the cast throws.
        if (navigationData != null)
        {
            var student = (StudentSimpleModel)navigationData;
            // The grades page reads Grades and Absences from this copied student, so it needs no
            // fetch of its own.
            await NavigationService.NavigateToAsync<GroupSelectedStudentGradesView>(new StudentDataParameter(student, SelectedGroupLesson)).ConfigureAwait(false);
        }
    }
}
