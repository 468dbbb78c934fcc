/*
 * Lists every course lesson the logged-in teacher has in the current academic period and opens its
 * student list on tap. Each OnNavigatedTo builds a request from the user's teacher id and period
 * and starts FetchTeacherCourses through AsyncRunner.Run. FetchTeacherCourses flattens the
 * returned items into GroupLessonList. Tapped sends the chosen lesson to GroupStudentsView in a
 * TeacherGroupStudentsParameter.
 */
using MvvmHelpers;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Dtos;
using static RenriRen.Shared.Dtos.TeacherCoursesDto;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Models;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.Interfaces;
using System;
using System.Windows.Input;

namespace RenriRen.Shared.Area.Teacher.ViewModel;

public class GroupsViewModel : BasePageViewModel
{
    readonly IMobileAppService MobileAppService;

    public ICommand TappedCommand { get; private set; }
    private CourseLesson courseLesson;

    private ObservableRangeCollection<CourseLesson> groupLessonList;
    public ObservableRangeCollection<CourseLesson> GroupLessonList
    {
        get => groupLessonList;
        set => SetProperty(ref groupLessonList, value);
    }




    public GroupsViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        TappedCommand = new MvvmHelpers.Commands.AsyncCommand<object>(Tapped);
        MobileAppService = mobileAppService;
        GroupLessonList = new ObservableRangeCollection<CourseLesson>();
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        var teacherCoursesInput = new TeacherCoursesInput
        {
            TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
            AcademicPeriodId = ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId
        };
        // This runs on every visit, so the list is reloaded each time the page is shown.
        AsyncRunner.Run(FetchTeacherCourses(teacherCoursesInput));
    }

    private async Task FetchTeacherCourses(TeacherCoursesInput teacherCoursesInput)
    {
        try
        {
            await CallWithCallBackAsync(
            async () => { return await MobileAppService.GetTeacherCoursesOnly(teacherCoursesInput); },
            async (result) =>
            {
                // A null result returns before the clear below, so lessons from an earlier visit
                // stay listed.
                if (result == null)
                {
                    return;
                }

                // Cleared once a result arrives, so repeat visits do not duplicate lessons and an
                // empty result leaves the list empty.
                GroupLessonList.Clear();
                if (result.Items.Count == 0)
                {
                    return;
                }
                // Each item holds lists of lessons, and every lesson in every list is added in the
                // order returned. The students page, by contrast, reads only the first lesson of
                // each list.
                foreach (var item in result.Items)
                {
                    foreach (var lessons in item.CourseLessons)
                    {
                        foreach (var lesson in lessons)
                        {
                            GroupLessonList.Add(lesson);
                        }
                    }
                }
            });
        }
        catch (Exception ex)
        {
            // An exception reaching here is only written to the console, and the list keeps
            // whatever was added before it.
            Console.WriteLine(ex);
        }
    }


    private async Task Tapped(object group)
    {
        if (group != null)
        {
            var courseLesson = (CourseLesson)group;
            // The students page uses this lesson's CourseId and LessonId to fetch its students.
            await NavigationService.NavigateToAsync<GroupStudentsView>(new TeacherGroupStudentsParameter(courseLesson)).ConfigureAwait(false);
        }
    }
}
