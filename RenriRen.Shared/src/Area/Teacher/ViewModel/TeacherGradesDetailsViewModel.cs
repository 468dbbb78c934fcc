/*
 * Lets a teacher enter grades or notes for one evaluation across a list of students.
 * OnApplyParameters stores the chosen TeacherGradeModel, and each navigation to the page copies
 * its student grades into editable row models. Saving turns those rows into DTOs, keeps only the
 * rows the evaluation type accepts, checks numeric grades against each row's maximum, posts the
 * batch and navigates back on success. Notes opens a popup, waits on a TaskCompletionSource for
 * its result and then rewrites the rows from a snapshot. Parameters must be applied before
 * navigation, because loading reads SelectedGrade.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Teacher.View;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenriRen.Shared.Area.Teacher.ViewModel
{
    public class TeacherGradesDetailsViewModel : BasePageViewModel
    {
        private readonly IMobileAppService MobileAppService;

        private TeacherGradeModel _SelectedGrade;
        public TeacherGradeModel SelectedGrade
        {
            get { return _SelectedGrade; }
            set => SetProperty(ref _SelectedGrade, value);
        }

        private List<string> _GradeList;
        public List<string> GradeList
        {
            get { return _GradeList; }
            set => SetProperty(ref _GradeList, value);
        }

        /// <summary>
        /// Created once in the constructor and refilled by LoadDataAsync; these rows hold the
        /// edited values that both saving and the notes popup read.
        /// </summary>
        private ObservableRangeCollection<StudentGradeItemModel> _StudentGrades;
        public ObservableRangeCollection<StudentGradeItemModel> StudentGrades
        {
            get { return _StudentGrades; }
            set => SetProperty(ref _StudentGrades, value);
        }

        public ICommand SaveGradesCommand { get; private set; }

        public ICommand NotesCommand { get; private set; }

        public TeacherGradesDetailsViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
        {
            MobileAppService = mobileAppService;
            StudentGrades = new ObservableRangeCollection<StudentGradeItemModel>();
            SaveGradesCommand = new AsyncCommand(async () => await this.SaveGradesAsync());
            NotesCommand = new AsyncCommand<StudentGradeItemModel>(Notes);
        }

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);

            // A direct cast, so any other IParameters type throws InvalidCastException.
            TeacherGradeParamater parameter = (TeacherGradeParamater)parameters;
            SelectedGrade = parameter.teacherGradeModel;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            AsyncRunner.Run(LoadDataAsync());
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. Clearing first keeps repeated
        /// navigations from duplicating rows. Evaluation type 1 sets IsGrade and type 2 sets
        /// IsList; any other id, such as 3, leaves both flags false.
        /// </summary>
        private Task LoadDataAsync()
        {

            StudentGrades.Clear();

            GradeList = SelectedGrade.GradeList;

            foreach (var studentGrade in SelectedGrade.StudentGrades)
            {
                StudentGradeItemModel studentGradeItemModel = new StudentGradeItemModel()
                {
                    StudentId = studentGrade.StudentId,
                    StudentFirstName = studentGrade.StudentFirstName,
                    StudentLastName = studentGrade.StudentLastName,
                    GradeId = studentGrade.GradeId,
                    CurrentGradeValue = studentGrade.GradeValue,
                    CurrentNotes = studentGrade.Notes,
                    MaxEvaluation = studentGrade.MaxEvaluation,
                    IsGrade = SelectedGrade.EvaluationTypeId == 1,
                    IsList = SelectedGrade.EvaluationTypeId == 2
                };

                StudentGrades.Add(studentGradeItemModel);
            }

            return Task.CompletedTask;
        }


        private async Task SaveGradesAsync()
        {
            // Overwritten for every row, so it always holds the maximum of the row being checked.
            int? currentMaxEvaluation = null;
            var studentGradesCreateInput = new List<Dtos.StudentGradeCreateDto>();
            foreach (var studentGrade in StudentGrades)
            {
                // Effort is always 1, and Id carries the row's GradeId. The date, period, course,
                // evaluation and lesson values come from the selected evaluation and are shared by
                // every row.
                var grade = new Dtos.StudentGradeCreateDto
                {
                    Effort = 1,
                    EvaluationDate = SelectedGrade.EvaluationDate,
                    GradeDate = SelectedGrade.GradeDate,
                    GradeValue = studentGrade.CurrentGradeValue,
                    Notes = studentGrade.CurrentNotes,
                    StudentId = studentGrade.StudentId,
                    AcademicPeriodId = SelectedGrade.AcademicPeriodId,
                    GradePeriodId = SelectedGrade.GradePeriodId,
                    CourseId = SelectedGrade.CourseId,
                    EvaluationId = SelectedGrade.EvaluationId,
                    LessonId = SelectedGrade.LessonId,
                    TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                    TenantId = ApplicationContext.CurrentTenant.TenantId,
                    Id = studentGrade.GradeId
                };

                currentMaxEvaluation = studentGrade.MaxEvaluation;

                // Type 1 sends only rows whose value is non-empty, matches IsDecimal and has a
                // maximum; other rows are skipped silently. With a maximum of 20, "21.5" raises
                // the alert with "20" appended and aborts the whole save, so nothing is posted.
                // "18" is accepted, and "18,5" fails the pattern and is skipped.
                if (SelectedGrade.EvaluationTypeId == 1)
                {
                    if (!string.IsNullOrEmpty(grade.GradeValue) && currentMaxEvaluation.HasValue && IsDecimal(grade.GradeValue))
                    {
                        // The en-GB culture makes '.' the decimal separator whatever the device
                        // culture is, which matches what IsDecimal accepts.
                        var gradeValue = Decimal.Parse(grade.GradeValue, new System.Globalization.CultureInfo("en-GB"));
                        var maxGradeValue = (decimal?)currentMaxEvaluation;

                        if (gradeValue > maxGradeValue && maxGradeValue != null)
                        {
                            var alertTitle = LocalizeText.GetLocalize("AppName");
                            var alertMessage = LocalizeText.GetLocalize("EnterAValidGradeMaxGradeValue");

                            ShowAlert(alertTitle, alertMessage + currentMaxEvaluation.ToString(), LocalizeText.GetLocalize("Ok"));

                            return;

                        }
                        else
                        {
                            studentGradesCreateInput.Add(grade);
                        }

                    }
                }
                else if (SelectedGrade.EvaluationTypeId == 3)
                {
                    if (!string.IsNullOrEmpty(grade.Notes))
                    {
                        studentGradesCreateInput.Add(grade);
                    }
                }
                else if (SelectedGrade.EvaluationTypeId == 2)
                {
                    if (grade.GradeValue != null)
                    {
                        studentGradesCreateInput.Add(grade);
                    }
                }
            }

            if (studentGradesCreateInput.Count == 0)
            {
                var alertTitlePleaseAdd = LocalizeText.GetLocalize("AppName");
                var alertMessagePleaseAdd = LocalizeText.GetLocalize("YouHaveToAddAtLeastOneGrade");
                ShowAlert(alertTitlePleaseAdd, alertMessagePleaseAdd, LocalizeText.GetLocalize("Ok"));
                return;
            }

            // Only the success callback sets this to true; the error callback leaves it false.
            bool successPost = false;
            await SetBusyAsync(async () =>
            {
                await CallWithCallBackAsync(async () =>
                {
                    await MobileAppService.CreateOrEditStudentGradesInCourse(studentGradesCreateInput);

                }, async () =>
                {
                    successPost = true;
                }, (ex) =>
                {
                    successPost = false;
                    return Task.CompletedTask;
                }, null, false).ConfigureAwait(false);
            });

            // On failure no message is shown here and the page stays open with its rows intact.
            if (successPost)
            {
                var alertTitle = LocalizeText.GetLocalize("AppName");
                var alertMessage = LocalizeText.GetLocalize("GradesHaveBeenSavedSuccessfully");

                ShowAlert(alertTitle, alertMessage, LocalizeText.GetLocalize("Ok"));

                await NavigationService.NavigateBackAsync();
            }



        }

        private async Task Notes(StudentGradeItemModel currentStudent)
        {
            // Snapshot of every row's notes and grade, keyed by StudentId, taken before the popup
            // opens. ToDictionary throws ArgumentException if two rows share a StudentId.
            var dictionaryOfNotes = StudentGrades.Select(s => new KeyValuePair<int, GradeAndComment>(s.StudentId, new GradeAndComment() { Notes = s.CurrentNotes, Grade = s.CurrentGradeValue })).ToDictionary(pair => pair.Key, pair => pair.Value);
            // The popup receives this source and completes it; awaiting its Task is what pauses
            // this method until the popup finishes.
            var taskPersonalNotes = new TaskCompletionSource<NotesResultModel>();

            // Awaited on the UI thread, so the rows below are updated there.
            await NavigationService.NavigateToPopupAsync<NotesView>(new NotesParameter(currentStudent.CurrentNotes, taskPersonalNotes));

            NotesResultModel? notesResult = null;

            // The lambda has no awaits, so it runs to its end before the outer await resumes. A
            // cancelled popup leaves notesResult null.
            await taskPersonalNotes.Task.ContinueWith(async (result) =>
            {
                if (result.IsCompleted && result.IsCanceled == false)
                {
                    notesResult = result.Result;
                }
            });


            // Only the chosen student's notes take the popup text, and only when OkResult is true;
            // every other row, and that row on cancel, is restored from the snapshot. For example,
            // if student 7 had "a" and the popup returns OK with "b", row 7 gets "b" and the
            // others keep their old values. Grades are always restored from the snapshot.
            for (int i = 0; i < this.StudentGrades.Count; i++)
            {
                if (currentStudent.StudentId == this.StudentGrades[i].StudentId && notesResult != null && notesResult.OkResult)
                {
                    this.StudentGrades[i].CurrentNotes = notesResult.Notes;
                }
                else
                {
                    this.StudentGrades[i].CurrentNotes = dictionaryOfNotes[this.StudentGrades[i].StudentId].Notes;
                }

                this.StudentGrades[i].CurrentGradeValue = dictionaryOfNotes[this.StudentGrades[i].StudentId].Grade;

            }

        }

        private bool IsDecimal(string value)
        {
            // Accepts an optional leading plus, digits with an optional dot and more digits, or a
            // dot followed by digits: "12", "12.", ".5" and "+3.25" pass, while "-1", "1,5", ""
            // and padded text fail.
            if (Regex.IsMatch(value, @"^[+]?([0-9]+(?:[\.][0-9]*)?|\.[0-9]+)$"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Holds one row's notes and grade inside the snapshot that Notes uses to restore rows
        /// after the popup closes.
        /// </summary>
        internal class GradeAndComment
        {
            public string Notes { get; set; }
            public string Grade { get; set; }
        }

    }


}
