/*
 * Last selection step before grade entry. It receives the filters DTO together with the chosen
 * grade period, course and lesson ids. It then lists the DTO's evaluations, each decoded from JSON
 * stored in an entry key. When an evaluation is chosen, it queries the server for the teacher's
 * existing grades matching that evaluation, lesson, grade period and academic period. If one
 * exists for the selected course and the evaluation is not repeatable, an alert is shown and
 * navigation stops. Otherwise the insert page opens with all five ids.
 */
using System;
using System.Linq;
using System.Collections.Generic;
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
using RenriRen.Shared.Models.JsonItems;
using RenriRen.Shared.Services.Interfaces;

namespace RenriRen.Shared.Area.Teacher.ViewModel
{
    public class TeacherGradesChooseEvaluationTypeViewModel : BasePageViewModel
    {
        #region LOGICAL PROPERTIES
        /// <summary>
        /// Set from the parameters; used both to filter the existing-grade check and to build the
        /// parameter for the insert page.
        /// </summary>
        int SelectedCourseId;
        int SelectedLessonId;
        int SelectedGradePeriodId;
        TeacherGradeFiltersDto teacherGradeFilters;
        #endregion
        readonly IMobileAppService MobileAppService;

        #region PUBLIC PROPERTIES
        public ICommand GoToTeacherGradesInsertNewGradeCommand { get; private set; }
        public ObservableRangeCollection<EvaluationFilterModel> Evaluations { get => _Evaluations; set => SetProperty(ref _Evaluations, value); }
        #endregion

        #region PRIVATE PROPERTIES
        ObservableRangeCollection<EvaluationFilterModel> _Evaluations;
        #endregion

        public TeacherGradesChooseEvaluationTypeViewModel(
            IDependencyObj dependencyObj,
            IMobileAppService mobileAppService
        ) : base(dependencyObj)
        {
            Evaluations = new ObservableRangeCollection<EvaluationFilterModel>();
            MobileAppService = mobileAppService;

            GoToTeacherGradesInsertNewGradeCommand = new AsyncCommand<object>(GoToTeacherGradesInsertNewGrade);
        }

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);
            if (parameters == null)
                return;
            // The parameters must be a TeacherGradeChooseEvaluationParameter, or the cast throws.
            var param = (TeacherGradeChooseEvaluationParameter)parameters;
            teacherGradeFilters = param.TeacherGradeFiltersDto;
            SelectedGradePeriodId = param.SelectedGradePeriod;
            SelectedCourseId = param.SelectedCourseId;
            SelectedLessonId = param.SelectedLessonId;
        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            AsyncRunner.Run(LoadDataAsync(), null);
        }


        public async Task LoadDataAsync()
        {
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                Evaluations.Clear();

                foreach (var ev in teacherGradeFilters.Evaluations)
                {
                    // Each entry's Key holds a JSON serialization of TeacherGradesEvaluations, and
                    // its Value holds the evaluation id. Title, type id, parameters and the repeat
                    // flag are copied from the decoded object.
                    var evaluation = JsonConvert.DeserializeObject<TeacherGradesEvaluations>(ev.Key);

                    Evaluations.Add(new EvaluationFilterModel()
                    {
                        Id = ev.Value,
                        Name = evaluation.Title,
                        EvaluationTypeId = evaluation.EvaluationTypeId,
                        EvalParameters = evaluation.EvalParameters,
                        IsRepeat = evaluation.IsRepeat
                    });
                }

                return Task.CompletedTask;
            }).ConfigureAwait(false);
        }

        private async Task GoToTeacherGradesInsertNewGrade(object selectedEvaluation)
        {
            if (selectedEvaluation == null)
                return;

            var evaluation = (EvaluationFilterModel)selectedEvaluation;

            // The server check runs even for repeatable evaluations, though its result only
            // matters when IsRepeat is false.
            var alreadySubmitted = await CheckIfGradeIsAlreadySubmitted(evaluation.Id);
            // Only a non-repeatable evaluation that already has a grade for the selected course is
            // blocked; for example, IsRepeat true with existing grades still proceeds.
            if (alreadySubmitted && !evaluation.IsRepeat)
            {
                await ShowAlertAsync(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("YouHaveAlreadyPassedGradesForThisEvaluation"), LocalizeText.GetLocalize("Ok"));
                return;
            }

            await NavigationService.NavigateToAsync<TeacherGradesInsertNewGradeView>(
                    new TeacherGradesInsertNewGradeParameter(teacherGradeFilters, SelectedGradePeriodId, SelectedCourseId, SelectedLessonId, evaluation.Id))
                     .ConfigureAwait(false);
        }

        private async Task<bool> CheckIfGradeIsAlreadySubmitted(int selectedEvaluationId)
        {
            // Filled by the success callback; if no grades arrive it stays empty and the check
            // returns false.
            var teacherGradeModels = new List<TeacherGradeDto>();
            await CallWithCallBackAsync(async () =>
            {
                // The query is filtered by lesson but not by course; the course is matched locally
                // after the call.
                return await MobileAppService.GetTeacherGrades(new TeacherGradeInput()
                {
                    TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                    AcademicPeriodId = teacherGradeFilters.AcademicPeriod.Value,
                    GradePeriodId = SelectedGradePeriodId,
                    EvaluationId = selectedEvaluationId,
                    LessonId = SelectedLessonId

                });
            },
            (ListResultDto<TeacherGradeDto> result) =>
            {
                // A null result and an empty list both give an empty list, which means nothing has
                // been submitted yet.
                if (result == null)
                {
                    teacherGradeModels = new List<TeacherGradeDto>();
                    return Task.CompletedTask;
                }
                if (result.Items.Count == 0)
                {
                    teacherGradeModels = new List<TeacherGradeDto>();
                    return Task.CompletedTask;
                }

                teacherGradeModels.AddRange(result.Items.ToList());
                return Task.CompletedTask;
            });


            // For example, if the server returns grades with CourseId 3 and 7, a selected course 7
            // counts as already graded, while course 4 does not.
            var alreadyGradedToThis = teacherGradeModels.Where(x => x.CourseId == SelectedCourseId).FirstOrDefault();
            if (alreadyGradedToThis == null)
                return false;

            return true;
        }
    }
}
