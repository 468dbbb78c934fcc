/*
 * View model for a teacher page that enters one evaluation's grades for every student of a chosen
 * course and lesson. OnApplyParameters stores the filter data and the selected ids from
 * navigation, and looks up the chosen evaluation's maximum value, parameter JSON and type.
 * OnNavigatedTo resets the date and starts FetchData, which fills one StudentGradeItemModel row
 * per student and the list of grade abbreviations. The Notes command edits one row's notes in a
 * popup. SaveGradesAsync filters the rows by evaluation type, posts them and returns to GradesView
 * on success. Parameters must be applied before navigation, because FetchData and SaveGradesAsync
 * read the ids and SelectedCourseLesson set earlier.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.JsonItems;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;
using RenriRen.Shared.Area.Teacher.View;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;
using System.Collections.ObjectModel;

namespace RenriRen.Shared.Area.Teacher.ViewModel
{
    public class TeacherGradesInsertNewGradeViewModel : BasePageViewModel
    {
        #region private properties
        /// <summary>
        /// These ids are copied from the navigation parameter and stay 0 until OnApplyParameters
        /// runs.
        /// </summary>
        int SelectedCourseId = 0;
        int SelectedLessonId = 0;
        int SelectedGradePeriodId = 0;
        int SelectedEvaluationId = 0;
        /// <summary>
        /// Evaluations maps a JSON description of each evaluation to its id, and CourseLessons
        /// carries the students of each course and lesson pair.
        /// </summary>
        TeacherGradeFiltersDto teacherGradeFilters;
        TeacherGradeFiltersDto.GradeCourseLesson? SelectedCourseLesson;

        /// <summary>
        /// As used here, 1 means a numeric grade checked against maxValue, 2 a choice from
        /// GradeList, and 3 notes only.
        /// </summary>
        int? evaluationTypeId;

        /// <summary>
        /// Kept as text and parsed with int.Parse only at save time.
        /// </summary>
        private string? maxValue;
        /// <summary>
        /// JSON array of evaluation parameters; FetchData reads each Abbreviation and DisplayOrder
        /// from it.
        /// </summary>
        private string? evalParameters;
        readonly IMobileAppService MobileAppService;
        #endregion

        ObservableRangeCollection<TeacherGradeModel> teacherGradeModels;

        #region public properties
        public ObservableRangeCollection<StudentGradeItemModel> StudentGrades
        {
            get => _StudentGrades;
            set
            {
                SetProperty(ref _StudentGrades, value);
            }
        }

        public bool IsCalendarPopupOpen { get; set; }

        public ICommand SaveGradesCommand { get; private set; }
        /// <summary>
        /// Rebuilt by FetchData from evalParameters in DisplayOrder, and stays empty when there are
        /// no parameters.
        /// </summary>
        public List<string> GradeList { get; set; }
        public ICommand OpenDiaryCommand { get; private set; }
        public ICommand NotesCommand { get; private set; }
        #endregion

        /// <summary>
        /// Each command wraps one of the private async methods below.
        /// </summary>
        public TeacherGradesInsertNewGradeViewModel(IDependencyObj dependencyObj,IMobileAppService mobileAppService) : base(dependencyObj)
        {
            MobileAppService = mobileAppService;
            StudentGrades = new ObservableRangeCollection<StudentGradeItemModel>();
            SaveGradesCommand = new AsyncCommand(SaveGradesAsync);
            OpenDiaryCommand = new AsyncCommand(OpenDiaryAsync);
            NotesCommand = new AsyncCommand<object>(Notes);
        }

        private async Task OpenDiaryAsync()
        {

            // The popup is primed with the current EvaluationDate before it is shown, so it opens
            // on the date already chosen.
            CalendarPicker popup = ServiceHelper.GetService(typeof(CalendarPicker)) as CalendarPicker;

            await popup.SetSelectedDate(EvaluationDate).ConfigureAwait(false);
            await MainThreadHelper.ExecuteOnMainThread(async () =>
            {


                // A null result means the popup closed without a pick, so the date is kept.
                var result = await Application.Current.MainPage.ShowPopupAsync(popup).ConfigureAwait(false);
                if (result != null)
                {
                    EvaluationDate = (DateTime)result;
                }
            }).ConfigureAwait(false);
        }

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);
            // A null parameter returns early and leaves any earlier selection in place.
            if (parameters == null)
            {
                return;
            }
            TeacherGradesInsertNewGradeParameter teacherGradesInsertNewGradeParameter = (TeacherGradesInsertNewGradeParameter)parameters;
            teacherGradeFilters = teacherGradesInsertNewGradeParameter.TeacherGradeFiltersDto;
            SelectedGradePeriodId = teacherGradesInsertNewGradeParameter.SelectedGradePeriod;
            SelectedCourseId = teacherGradesInsertNewGradeParameter.SelectedCourseId;
            SelectedLessonId = teacherGradesInsertNewGradeParameter.SelectedLessonId;
            SelectedEvaluationId = teacherGradesInsertNewGradeParameter.EvaluatuionType;
            // The loop does not break, so if several entries share the selected id, the last one's
            // values win.
            foreach (var item in teacherGradeFilters.Evaluations)
            {
                if (SelectedEvaluationId == item.Value)
                {
                    TeacherGradesEvaluations? teacherGradesEvaluations = JsonConvert.DeserializeObject<TeacherGradesEvaluations>(item.Key);

                    maxValue = teacherGradesEvaluations.MaxEvaluation;
                    evalParameters = teacherGradesEvaluations.EvalParameters;
                    evaluationTypeId = teacherGradesEvaluations.EvaluationTypeId;
                    Evaluation = teacherGradesEvaluations.Title;
                }
            }
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The date resets to today on every navigation, and FetchData runs without being
            // awaited.
            EvaluationDate = DateTime.Now;
            AsyncRunner.Run(FetchData());
        }

        private DateTime _EvaluationDate;
        public DateTime EvaluationDate
        {
            get => _EvaluationDate;
            set
            {
                SetProperty(ref _EvaluationDate, value);
            }
        }

        string? _CourseName;
        public string? CourseName
        {
            get => _CourseName;
            set
            {
                SetProperty(ref _CourseName, value);
            }
        }

        string? _LessonName;
        public string? LessonName
        {
            get => _LessonName;
            set
            {
                SetProperty(ref _LessonName, value);
            }
        }

        string? _Evaluation;

        public string? Evaluation
        {
            get => _Evaluation;
            set
            {
                SetProperty(ref _Evaluation, value);
            }
        }

        private async Task FetchData()
        {
            try
            {
                if (teacherGradeFilters != null)
                {
                    // The match needs both ids; with no match the existing rows and names are left
                    // unchanged.
                    SelectedCourseLesson = teacherGradeFilters.CourseLessons.FirstOrDefault(f => f.CourseId == SelectedCourseId && f.LessonId == SelectedLessonId);
                    if (SelectedCourseLesson != null)
                    {

                        CourseName = SelectedCourseLesson.CourseName;
                        LessonName = SelectedCourseLesson.LessonName;

                        GradeList = new List<string>();

                        if (!string.IsNullOrEmpty(evalParameters))
                        {
                            // Sorting happens before adding, so parameters with DisplayOrder 2 and
                            // 1 put the abbreviation of order 1 first.
                            foreach (var item in JsonConvert.DeserializeObject<ObservableCollection<TeacherGradesEvaluationParameters>>(evalParameters).OrderBy(x => x.DisplayOrder))
                            {
                                GradeList.Add(item.Abbreviation);
                            }
                        }



                        // Clearing first keeps a repeated navigation from duplicating rows.
                        StudentGrades.Clear();

                        foreach (var item in SelectedCourseLesson.Students)
                        {

                            // The two flags select the row's input style from the evaluation type,
                            // and type 3 leaves both false.
                            StudentGrades.Add(new StudentGradeItemModel()
                            {
                                StudentId = item.StudentId,
                                StudentFirstName = item.StudentFirstName,
                                StudentLastName = item.StudentLastName,
                                IsGrade = (evaluationTypeId is 1),
                                IsList = (evaluationTypeId is 2)
                            });
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Any exception while building rows ends in the same generic alert.
                ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("AnErrorOccurred"), LocalizeText.GetLocalize("Ok"));
            }
        }

        private async Task Notes(object currentStudentObj)
        {

            // Snapshot of every row's notes and grade, keyed by student id, taken before the popup
            // opens; ToDictionary throws if two rows share a student id.
            Dictionary<int, GradeAndComment> dictionaryOfNotes = StudentGrades.Select(x => new KeyValuePair<int, GradeAndComment>(
                  x.StudentId, new GradeAndComment
                  {
                      Notes = x.CurrentNotes,
                      Grade = x.CurrentGradeValue
                  })).ToDictionary();

            // The popup completes this source with its result, which is awaited after the
            // navigation call.
            var taskPersonalNotes = new TaskCompletionSource<NotesResultModel>();
            var currentStudent = (StudentGradeItemModel)currentStudentObj;
            var initialNotes = currentStudent.CurrentNotes;
            var parameter = new NotesParameter(initialNotes, taskPersonalNotes);

            // Awaited on the UI thread, so the rows below are updated there.
            await NavigationService.NavigateToPopupAsync<NotesView>(parameter);

            NotesResultModel? notesResult = null;
            // A cancelled task leaves notesResult null, so every row falls back to the snapshot.
            await taskPersonalNotes.Task.ContinueWith((result) =>
            {
                if (result.IsCompleted && !result.IsCanceled)
                {
                    notesResult = result.Result;
                }
            });

            // Only the edited student's notes take the popup result, and only when it reports
            // OkResult. All other notes and every grade are restored from the snapshot. For
            // example, if student 7's popup returns OK with "late", row 7 gets "late" and the
            // other rows keep their earlier values.
            for (int i = 0; i < StudentGrades.Count; i++)
            {
                if (currentStudent.StudentId == StudentGrades[i].StudentId && notesResult != null && notesResult.OkResult)
                {
                    StudentGrades[i].CurrentNotes = notesResult.Notes;
                }
                else
                {
                    StudentGrades[i].CurrentNotes = dictionaryOfNotes[StudentGrades[i].StudentId].Notes;
                }

                StudentGrades[i].CurrentGradeValue = dictionaryOfNotes[StudentGrades[i].StudentId].Grade;
            }
        }

        ObservableRangeCollection<StudentGradeItemModel> _StudentGrades;

        /// <summary>
        /// Holds one row's notes and grade for the snapshot in Notes.
        /// </summary>
        internal class GradeAndComment
        {
            public string? Notes { get; set; }
            public string? Grade { get; set; }
        }

        private async Task SaveGradesAsync()
        {
            try
            {
                if (teacherGradeModels != null)
                {
                    // Only the first stored model for the selected course is compared, by calendar
                    // day, and a match stops the save with an alert.
                    if (teacherGradeModels.Where(x => x.CourseId == SelectedCourseLesson.CourseId).Select(x => x.EvaluationDate.Date).FirstOrDefault() == EvaluationDate.Date)
                    {
                        ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("YouHaveAlreadyPassedGradesForThisEvaluation"), LocalizeText.GetLocalize("Ok"));
                        return;
                    }
                }

                List<StudentGradeCreateDto> studentGradesCreateInput = new List<StudentGradeCreateDto>();
                foreach (var item in StudentGrades)
                {
                    // One DTO per row with Effort fixed at 1, a null Id for a new record, the
                    // evaluation date cut to the day and the grade date set to now.
                    var input = new StudentGradeCreateDto()
                    {
                        EvaluationDate = EvaluationDate.Date,
                        GradeDate = DateTime.Now,
                        Effort = 1,
                        GradeValue = item.CurrentGradeValue,
                        Notes = item.CurrentNotes,
                        StudentId = item.StudentId,
                        AcademicPeriodId = teacherGradeFilters.AcademicPeriod.Value,
                        GradePeriodId = SelectedGradePeriodId,
                        CourseId = SelectedCourseLesson.CourseId,
                        EvaluationId = SelectedEvaluationId,
                        LessonId = SelectedCourseLesson.LessonId,
                        TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),
                        TenantId = ApplicationContext.CurrentTenant.TenantId,
                        Id = null
                    };
                    #region Checks
                    // Type 1 rows are kept only with a non-empty grade that passes IsDecimal and a
                    // known maxValue. Other rows are skipped silently, but a single grade above
                    // the maximum aborts the whole save.
                    if (evaluationTypeId == 1 && !string.IsNullOrEmpty(input.GradeValue) && maxValue != null && IsDecimal(input.GradeValue))
                    {
                        // The en-GB culture makes '.' the decimal separator, matching IsDecimal.
                        // With maxValue "10", "9.5" is kept and "11" shows the alert with 10
                        // appended, posting nothing; a non-integer maxValue throws into the outer
                        // catch.
                        if (decimal.Parse(item.CurrentGradeValue, new CultureInfo("en-GB")) > int.Parse(maxValue))
                        {
                            ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("EnterAValidGradeMaxGradeValue") + maxValue, LocalizeText.GetLocalize("Ok"));
                            return;
                        }
                        else
                        {
                            studentGradesCreateInput.Add(input);
                        }
                    }
                    else if (evaluationTypeId == 3 && !string.IsNullOrEmpty(input.Notes))
                    {
                        // Notes-only evaluations keep rows whose notes are non-empty.
                        studentGradesCreateInput.Add(input);
                    }
                    else if (evaluationTypeId == 2 && input.GradeValue != null)
                    {
                        // List evaluations keep any row whose grade is not null, including an
                        // empty string.
                        studentGradesCreateInput.Add(input);
                    }
                    #endregion
                }

                // Rows that were skipped do not count here, so a form with only invalid entries
                // also ends with this alert.
                if (studentGradesCreateInput.Count == 0)
                {
                    ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("YouHaveToAddAtLeastOneGrade"), LocalizeText.GetLocalize("Ok"));
                    return;
                }

                bool successPost = false;
                // The success callback also sets AppShared.ShowSuccessMessageOnSaved; on failure
                // the flag stays false and the page stays open.
                await CallWithCallBackAsync(() => MobileAppService.CreateOrEditStudentGradesInCourse(studentGradesCreateInput),
                 () => { successPost = true; AppShared.ShowSuccessMessageOnSaved = true; return Task.CompletedTask; },
                 (ex) => { successPost = false; return Task.CompletedTask; }).ConfigureAwait(false);

                if (successPost)
                {
                    // After ConfigureAwait(false) the code may not be on the UI thread, so
                    // navigation back is sent to the main thread.
                    await MainThreadHelper.ExecuteOnMainThread(async () =>
                    {
                        await NavigationService.NavigateBackToAsync<GradesView>().ConfigureAwait(false);
                    }).ConfigureAwait(false);

                }
            }
            catch (Exception ex)
            {
                ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("AnErrorOccurred"), LocalizeText.GetLocalize("Ok"));
            }
        }

        /// <summary>
        /// Accepts an optional plus sign, then digits with an optional dot and fraction, or a dot
        /// followed by digits. For example "7", "7.", ".5" and "+3.25" match, while "-1", "7,5" and
        /// "" do not.
        /// </summary>
        private bool IsDecimal(string value)
        {
            string pattern = @"^[+]?([0-9]+(?:[\.][0-9]*)?|\.[0-9]+)$";

            if (Regex.IsMatch(value, pattern))
            {
                return true;
            }

            return false;
        }
    }
}
