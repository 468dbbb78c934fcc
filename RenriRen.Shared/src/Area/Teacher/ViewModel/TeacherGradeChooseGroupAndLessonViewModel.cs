/*
 * Shows the class and lesson pairs held in the filters received from the grade period step, and
 * moves on to the evaluation type screen when one is tapped. OnApplyParameters stores the filters
 * and the grade period id. OnNavigatedTo then starts LoadDataAsync without awaiting it, and that
 * method copies CourseLessons into the bound list on the main thread. The parameters must be
 * applied before the page is shown, because loading reads the stored filters.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ABPConnector;
using MvvmHelpers;
using MvvmHelpers.Commands;
using SimpleToolkit.SimpleShell;
using SimpleToolkit.SimpleShell.Command;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Helpers;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Grades;
using RenriRen.Shared.Services.Interfaces;

namespace RenriRen.Shared.Area.Teacher.ViewModel
{
    /// <summary>
    /// Third step: lists the class and lesson pairs of the chosen filters and carries the grade
    /// period id forward.
    /// </summary>
    public class TeacherGradeChooseGroupAndLessonViewModel : BasePageViewModel
    {
        #region LOGICAL PROPERTIES
        /// <summary>
        /// Stays 0 until a parameter is applied, and that 0 would be passed on to the evaluation
        /// screen.
        /// </summary>
        int SelectedGradePeriodId;
        /// <summary>
        /// Set only from the navigation parameter; LoadDataAsync reads its CourseLessons, so if
        /// this is still null the load throws.
        /// </summary>
        TeacherGradeFiltersDto teacherGradeFilters;
        #endregion


        #region PUBLIC PROPERTIES
        public ICommand GotoChooseEvaluationCommand { get; private set; }

        public ObservableRangeCollection<TeacherGradeFiltersDto.GradeCourseLesson> CourseLesson { get => _CourseLesson; set => SetProperty(ref _CourseLesson, value); }
        #endregion

        #region PRIVATE PROPERTIES
        ObservableRangeCollection<TeacherGradeFiltersDto.GradeCourseLesson> _CourseLesson;
        #endregion

        public TeacherGradeChooseGroupAndLessonViewModel(
            IDependencyObj dependencyObj
        ) : base(dependencyObj)
        {
            CourseLesson = new ObservableRangeCollection<TeacherGradeFiltersDto.GradeCourseLesson>();

            GotoChooseEvaluationCommand = new AsyncCommand<object>(GotoChooseEvaluation);
        }

        private async Task GotoChooseEvaluation(object selectedCourseLesson)
        {
            // A null selection is ignored, so a tap that gives no item does not navigate.
            if (selectedCourseLesson == null)
                return;

            // The command parameter must be a GradeCourseLesson; any other type makes this cast
            // throw.
            var courseLesson = (TeacherGradeFiltersDto.GradeCourseLesson)selectedCourseLesson;

            // The filters and period id are passed on unchanged, with the ids of the tapped pair
            // added; for period 3, course 12 and lesson 7 the parameter carries 3, 12 and 7.
            await NavigationService.NavigateToAsync<TeacherGradesChooseEvaluationTypeView>(
                   new TeacherGradeChooseEvaluationParameter(teacherGradeFilters, SelectedGradePeriodId, courseLesson.CourseId, courseLesson.LessonId))
                    .ConfigureAwait(false);
        }

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);
            // A null parameter returns early and keeps any filters and period id set by an earlier
            // call.
            if (parameters == null)
                return;
            var param = (TeacherGradeChooseGroupAndLessonParameter)parameters;
            teacherGradeFilters = param.TeacherGradeFiltersDto;
            SelectedGradePeriodId = param.SelectedGradePeriod;
        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The load is not awaited, so the page appears before the list fills.
            AsyncRunner.Run(LoadDataAsync(), null);
        }


        public async Task LoadDataAsync()
        {
            // The list is changed on the main thread because the UI is bound to it.
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // Cleared on every visit because OnNavigatedTo runs again when the page is
                // returned to.
                CourseLesson.Clear();

                foreach (var cl in teacherGradeFilters.CourseLessons)
                {
                    // Each pair is added as the same object that sits in the filters, with no
                    // mapping into another model.
                    CourseLesson.Add(cl);
                }

                return Task.CompletedTask;
            }).ConfigureAwait(false);
        }
    }
}
