/*
 * Second step of the teacher grade flow. It receives the TeacherGradeFiltersDto chosen for one
 * academic period and lists that DTO's grade periods. When one is picked, it moves on to the
 * group-and-lesson page, carrying the same DTO and the picked period's id. OnApplyParameters has
 * to set teacherGradeFilters before OnNavigatedTo starts LoadDataAsync, which reads the field
 * without a null check. No server call is made here; all data comes from the DTO passed in.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using MvvmHelpers;
using MvvmHelpers.Commands;
using SimpleToolkit.SimpleShell;
using SimpleToolkit.SimpleShell.Command;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;
using ABPConnector;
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
    public class TeacherGradeChooseGradePeriodViewModel : BasePageViewModel
    {
        private readonly IMobileAppService MobileAppService;

        #region LOGICAL PROPERTIES

        /// <summary>
        /// Filters received from the previous page; passed on unchanged to the next one.
        /// </summary>
        TeacherGradeFiltersDto teacherGradeFilters;
        #endregion


        #region PUBLIC PROPERTIES

        public ObservableRangeCollection<GradesPeriodFilterModel> GradesPeriods { get => _GradesPeriods; set => SetProperty(ref _GradesPeriods, value); }

        public ICommand GoToGroupAndLessonCommand { get; private set; }

        #endregion

        #region PRIVATE PROPERTIES

        ObservableRangeCollection<GradesPeriodFilterModel> _GradesPeriods;
        #endregion

        public TeacherGradeChooseGradePeriodViewModel(
            IDependencyObj dependencyObj,
            IMobileAppService mobileAppService
        ) : base(dependencyObj)
        {
            GradesPeriods = new ObservableRangeCollection<GradesPeriodFilterModel>();

            GoToGroupAndLessonCommand = new AsyncCommand<object>(GoToGroupAndLesson);

            MobileAppService = mobileAppService;
        }

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);
            // With null parameters, any filters from an earlier application are kept.
            if (parameters == null)
                return;
            var param = (TeacherGradeChooseGradePeriodParameter)parameters;
            teacherGradeFilters = param.TeacherGradeFiltersDto;
        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The load is started without being awaited, so navigation completes before the list
            // is filled.
            AsyncRunner.Run(LoadDataAsync(), null);
        }


        public async Task LoadDataAsync()
        {
            // GradesPeriods is bound to the UI, so it is changed only on the main thread.
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // Clearing first keeps repeated navigations to this page from duplicating entries.
                GradesPeriods.Clear();

                foreach (var gp in teacherGradeFilters.GradePeriods)
                {
                    // Each entry's Key becomes the display Name and its Value the Id; for example,
                    // Key "Term 1" with Value 5 gives Name "Term 1", Id 5.
                    GradesPeriods.Add(new GradesPeriodFilterModel() { Id = gp.Value, Name = gp.Key });
                }

                return Task.CompletedTask;
            }).ConfigureAwait(false);
        }

        private async Task GoToGroupAndLesson(object selectedGradePeriod)
        {
            // A null command parameter, such as a cleared selection, does nothing.
            if (selectedGradePeriod == null)
                return;

            // The command parameter must be a GradesPeriodFilterModel, or the cast throws.
            var gradePeriod = (GradesPeriodFilterModel)selectedGradePeriod;

            await NavigationService.NavigateToAsync<TeacherGradeChooseGroupAndLessonView>(
                   new TeacherGradeChooseGroupAndLessonParameter(teacherGradeFilters, gradePeriod.Id))
                    .ConfigureAwait(false);
        }
    }
}
