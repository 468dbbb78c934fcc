using System;
using System.Linq;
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
    /// First step of the teacher grade flow. On each navigation it asks MobileAppService for the
    /// logged-in teacher's grade filters. It keeps the returned DTOs in teacherGradeFiltersModels
    /// and shows one AcademicPeriodFilterModel per DTO in AcademicPeriod. Both collections are
    /// filled in the same loop. When a period is selected, the matching DTO is found again by
    /// academic period id and passed whole to the grade-period page.
    /// </summary>
    public class TeacherGradesChooseAcademicPeriodViewModel : BasePageViewModel
    {
        private readonly IMobileAppService MobileAppService;

        #region LOGICAL PROPERTIES

        /// <summary>
        /// Full server DTOs, kept so a selected display item can be mapped back to its filters; not
        /// bound to the UI.
        /// </summary>
        ObservableRangeCollection<TeacherGradeFiltersDto> teacherGradeFiltersModels;
        #endregion


        #region PUBLIC PROPERTIES

        public ObservableRangeCollection<AcademicPeriodFilterModel> AcademicPeriod { get => _AcademicPeriod; set => SetProperty(ref _AcademicPeriod, value); }

        public ICommand GradePeriodSelectionCommand { get; private set; }

        #endregion

        #region PRIVATE PROPERTIES

        ObservableRangeCollection<AcademicPeriodFilterModel> _AcademicPeriod;
        #endregion

        public TeacherGradesChooseAcademicPeriodViewModel(
            IDependencyObj dependencyObj,
            IMobileAppService mobileAppService
        ) : base(dependencyObj)
        {
            AcademicPeriod = new ObservableRangeCollection<AcademicPeriodFilterModel>();

            GradePeriodSelectionCommand = new AsyncCommand<object>(GradePeriodSelection);

            MobileAppService = mobileAppService;
            teacherGradeFiltersModels = new ObservableRangeCollection<TeacherGradeFiltersDto>();
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Started without being awaited; the list fills in after navigation completes.
            AsyncRunner.Run(LoadDataAsync(), null);
        }

        private async Task GradePeriodSelection(object selectedPeriod)
        {
            if (selectedPeriod == null)
                return;

            var selectedPeriodModel = (AcademicPeriodFilterModel)selectedPeriod;
            // The match is made on AcademicPeriod.Value, so if two DTOs share an academic period
            // id, the first one wins.
            var selectedFilters = teacherGradeFiltersModels.FirstOrDefault(f => f.AcademicPeriod.Value == selectedPeriodModel.Id);
            // A selection with no matching DTO does nothing.
            if (selectedFilters == null)
                return;

            await NavigationService.NavigateToAsync<TeacherGradeChooseGradePeriodView>(
                   new TeacherGradeChooseGradePeriodParameter(selectedFilters))
                    .ConfigureAwait(false);
        }

        private async Task LoadDataAsync()
        {
            await SetBusyAsync(async () =>
            {
                // Convert.ToInt32 turns a null TeacherId into 0 and throws FormatException on
                // non-numeric text; TypeId is always sent as 1.
                var input = new TeacherGradeFiltersInput()
                {
                    TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                    TypeId = 1
                };

                await CallWithCallBackAsync(async () =>
                {
                    return await MobileAppService.GetTeacherGradeFiltersv2(input);
                },
                 async (ListResultDto<TeacherGradeFiltersDto> result) =>
                 {
                     // On a null or empty result both collections keep whatever an earlier load
                     // put in them.
                     if (result == null || result.Items.Count == 0)
                         return;
                     
                     // The DTO cache is cleared only once data has arrived, and outside the
                     // main-thread block, since it is not bound to the UI.
                     teacherGradeFiltersModels.Clear();

                     await MainThreadHelper.ExecuteOnMainThread(() =>
                     {
                         AcademicPeriod.Clear();
                         foreach (var tf in result.Items)
                         {
                             teacherGradeFiltersModels.Add(tf);

                             // Key is the display name and Value the id; for example, Key
                             // "2023/24" with Value 12 becomes Name "2023/24", Id 12.
                             AcademicPeriod.Add(new AcademicPeriodFilterModel() { Id = tf.AcademicPeriod.Value, Name = tf.AcademicPeriod.Key });
                         }
                         return Task.CompletedTask;
                     }).ConfigureAwait(false);
                 });
            });
        }
    }
}
