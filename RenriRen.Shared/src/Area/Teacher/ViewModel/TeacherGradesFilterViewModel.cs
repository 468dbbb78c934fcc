/*
 * Drives a grades filter page: it loads filter options from the mobile service, fills the
 * academic-period, grade-period, lesson and evaluation pickers, and sends the chosen ids back to
 * the grades page. On navigation the user type picks the path: teachers load teacher filters, and
 * everyone else loads student filters for the id given in the navigation parameters. Each server
 * answer is cached in a private collection, and choosing an academic period rebuilds the other
 * three pickers from that cache through GetOtherFilters. OnApplyParameters has to run before
 * OnNavigatedTo, because the student fetch reads the student id it stores.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ABPConnector;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers.Commands;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Grades;
using RenriRen.Shared.Models.JsonItems;
using RenriRen.Shared.Models.MessengerParameters;
using RenriRen.Shared.Services.Interfaces;
using Newtonsoft.Json;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;
using System.Threading.Tasks;

namespace RenriRen.Shared.Area.Teacher.ViewModel
{
    public class TeacherGradesFilterViewModel : BasePageViewModel
    {
        #region Private Declaration
        /// <summary>
        /// Student whose filters are requested in FetchStudentsData; it is 0 when no parameters
        /// were passed.
        /// </summary>
        private int studentId;
        /// <summary>
        /// Chosen in ApplyFilters: true sends the parent/student grades message and false sends the
        /// teacher one. It keeps its last value when parameters are null.
        /// </summary>
        private bool ReturnToStudentGrades;
        private readonly IMobileAppService MobileAppService;
        #endregion

        #region Launchers
        public ICommand ApplyCommand { get; private set; }

        public ICommand ClearFiltersCommand { get; private set; }


        /// <summary>
        /// Raw teacher answer kept after a fetch, so that GetOtherFilters can rebuild the pickers
        /// for any period without another service call.
        /// </summary>
        private MvvmHelpers.ObservableRangeCollection<TeacherGradeFiltersDto> teacherGradeFiltersModels;

        /// <summary>
        /// Raw student answer, used in the same way as the teacher cache but for parent and student
        /// users.
        /// </summary>
        private MvvmHelpers.ObservableRangeCollection<StudentGradeFiltersDto> studentGradeFiltersModels;

        #endregion

        #region Binding Properties
        private MvvmHelpers.ObservableRangeCollection<AcademicPeriodFilterModel> academicPeriod = null;
        public MvvmHelpers.ObservableRangeCollection<AcademicPeriodFilterModel> AcademicPeriod
        {
            get => academicPeriod;
            set => SetProperty(ref academicPeriod, value);
        }

        private AcademicPeriodFilterModel _SelectedAcademicPeriod = null;
        public AcademicPeriodFilterModel SelectedAcademicPeriod
        {
            get => _SelectedAcademicPeriod;
            // The callback given to SetProperty calls GetOtherFilters, so choosing a period
            // refills grade periods, lessons and evaluations from the cache.
            set => SetProperty(ref _SelectedAcademicPeriod, value, nameof(SelectedAcademicPeriod), (o, n) => { GetOtherFilters(); });
        }

        private MvvmHelpers.ObservableRangeCollection<GradesPeriodFilterModel> _GradesPeriods = null;
        public MvvmHelpers.ObservableRangeCollection<GradesPeriodFilterModel> GradesPeriods
        {
            get => _GradesPeriods;
            set => SetProperty(ref _GradesPeriods, value);
        }

        private GradesPeriodFilterModel _SelectedGradePeriod = null;
        public GradesPeriodFilterModel SelectedGradePeriod
        {
            get => _SelectedGradePeriod;
            set => SetProperty(ref _SelectedGradePeriod, value);
        }

        private MvvmHelpers.ObservableRangeCollection<LessonFilterModel> _Lessons = null;
        public MvvmHelpers.ObservableRangeCollection<LessonFilterModel> Lessons
        {
            get => _Lessons;
            set => SetProperty(ref _Lessons, value);
        }

        private LessonFilterModel _SelectedLesson = null;
        public LessonFilterModel SelectedLesson
        {
            get => _SelectedLesson;
            set => SetProperty(ref _SelectedLesson, value);
        }

        private MvvmHelpers.ObservableRangeCollection<EvaluationFilterModel> _Evaluations = null;
        public MvvmHelpers.ObservableRangeCollection<EvaluationFilterModel> Evaluations
        {
            get => _Evaluations;
            set => SetProperty(ref _Evaluations, value);
        }

        private EvaluationFilterModel _SelectedEvaluation = null;
        public EvaluationFilterModel SelectedEvaluation
        {
            get => _SelectedEvaluation;
            set => SetProperty(ref _SelectedEvaluation, value);
        }

        #endregion

        #region Ctor
        /// <summary>
        /// All collections are created here and never replaced, so bindings and the in-place
        /// Clear/Add calls always work on the same instances.
        /// </summary>
        public TeacherGradesFilterViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
        {
            MobileAppService = mobileAppService;

            teacherGradeFiltersModels = new MvvmHelpers.ObservableRangeCollection<TeacherGradeFiltersDto>();

            studentGradeFiltersModels = new MvvmHelpers.ObservableRangeCollection<StudentGradeFiltersDto>();

            AcademicPeriod = new MvvmHelpers.ObservableRangeCollection<AcademicPeriodFilterModel>();
            GradesPeriods = new MvvmHelpers.ObservableRangeCollection<GradesPeriodFilterModel>();
            Lessons = new MvvmHelpers.ObservableRangeCollection<LessonFilterModel>();
            Evaluations = new MvvmHelpers.ObservableRangeCollection<EvaluationFilterModel>();

            // Both commands are async. Apply sends a message and navigates back; Clear only resets
            // the selections.
            ApplyCommand = new AsyncCommand(ApplyFilters);
            ClearFiltersCommand = new AsyncCommand(ClearFilters);
        }
        #endregion


        #region logic functions
        /// <summary>The user's current academic period, or the first listed one if it is not listed.</summary>
        private AcademicPeriodFilterModel CurrentOrFirstAcademicPeriod =>
            AcademicPeriod.FirstOrDefault(x => x.Id == ApplicationContext.LoginInfo.User.CurrentAcademicPeriodId) ?? AcademicPeriod.FirstOrDefault();

        private async Task ClearFilters()
        {
            // Reset selects the user's current period, as the page does at first (the first listed
            // one if it is not there). That triggers a rebuild, and the other three are set to
            // their Id 0 "all" entries.
            SelectedAcademicPeriod = CurrentOrFirstAcademicPeriod;
            SelectedGradePeriod = GradesPeriods.FirstOrDefault(f => f.Id == 0);
            SelectedLesson = Lessons.FirstOrDefault(f => f.Id == 0);
            SelectedEvaluation = Evaluations.FirstOrDefault(f => f.Id == 0);
        }
        /// <summary>
        /// Stores who the filters are for and which grades page should receive the result.
        /// </summary>
        public override void OnApplyParameters(IParameters parameters)
        {
            // Reset first, so a visit without parameters does not reuse a student id from an
            // earlier visit.
            studentId = 0;
            base.OnApplyParameters(parameters);
            if (parameters == null)
            {
                return;
            }
            // The parameters must be a StudentFilterParameter; any other type throws
            // InvalidCastException at this cast.
            studentId = ((StudentFilterParameter)parameters).StudentId;
            ReturnToStudentGrades = ((StudentFilterParameter)parameters).returnToStudentGrades;

        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            // Parent and student users both take the student path, and so does any other
            // non-teacher type.
            if (ApplicationContext.GetUserType() == UserType.Teacher)
                AsyncRunner.Run(FetchTeacherData());
            else
                AsyncRunner.Run(FetchStudentsData());
        }
        #endregion

        #region Rest Service
        /// <summary>
        /// Fetches the teacher's filter sets, one per academic period, and merges their periods
        /// into AcademicPeriod on the main thread.
        /// </summary>
        public async Task FetchTeacherData()
        {
            await SetBusyAsync(async () =>
            {
                var input = new TeacherGradeFiltersInput
                {
                    TeacherId = Convert.ToInt32(ApplicationContext.LoginInfo.User.TeacherId),

                };
                await CallWithCallBackAsync(async () =>
                {
                    return await MobileAppService.GetTeacherGradeFiltersv2(input);
                }, async (result) =>
                {
                    // An empty or null answer returns early, so the cache and the pickers keep
                    // what they held before.
                    if (result == null || result.Items.Count == 0)
                    {
                        return;
                    }

                    // The cache is replaced completely, while AcademicPeriod below is only merged
                    // into.
                    teacherGradeFiltersModels.Clear();
                    foreach (var ele in result.Items)
                    {
                        teacherGradeFiltersModels.Add(ele);
                    }

                    await MainThreadHelper.ExecuteOnMainThread(() =>
                    {
                        // Ordered by period name. An id already listed is renamed and a new id is
                        // appended; nothing is ever removed. Example: the list holds {5,"A"} and
                        // the answer has ("A2",5) and ("B",6), so id 5 becomes "A2" and {6,"B"} is
                        // added.
                        foreach (var teacherGradeFiltersModel in teacherGradeFiltersModels.OrderBy(o => o.AcademicPeriod.Key))
                        {
                            var tmpAcademic = AcademicPeriod.FirstOrDefault(x => x.Id == teacherGradeFiltersModel.AcademicPeriod.Value);
                            if (tmpAcademic != null)
                            {
                                tmpAcademic.Name = teacherGradeFiltersModel.AcademicPeriod.Key;
                            }
                            else
                            {
                                AcademicPeriod.Add(new AcademicPeriodFilterModel() { Id = teacherGradeFiltersModel.AcademicPeriod.Value, Name = teacherGradeFiltersModel.AcademicPeriod.Key });
                            }
                        }

                        // A default is chosen only when nothing is selected yet: the user's
                        // current academic period, or the first listed one if that id is not in
                        // the list (between school years the current id is 0).
                        if (SelectedAcademicPeriod == null)
                        {
                            SelectedAcademicPeriod = CurrentOrFirstAcademicPeriod;
                        }

                        return Task.CompletedTask;
                    }).ConfigureAwait(false);
                });
            });
        }

        /// <summary>
        /// Student counterpart of FetchTeacherData, keyed by studentId, which OnApplyParameters
        /// must already have set.
        /// </summary>
        public async Task FetchStudentsData()
        {
            await SetBusyAsync(async () =>
            {
                var input = new StudentGradeFiltersInput
                {
                    StudentId = studentId,

                };
                await CallWithCallBackAsync(async () =>
                {
                    return await MobileAppService.GetStudentGradeFilters(input);
                }, async (result) =>
                {
                    if (result == null || result.Items.Count == 0)
                    {
                        return;
                    }

                    studentGradeFiltersModels.Clear();
                    foreach (var ele in result.Items)
                    {
                        studentGradeFiltersModels.Add(ele);
                    }

                    await MainThreadHelper.ExecuteOnMainThread(() =>
                    {
                        // Unlike the teacher path, periods are merged in the order the server sent
                        // them, without sorting.
                        foreach (var studentGradeFiltersModel in studentGradeFiltersModels)
                        {
                            var tmpAcademic = AcademicPeriod.FirstOrDefault(x => x.Id == studentGradeFiltersModel.AcademicPeriod.Value);
                            if (tmpAcademic != null)
                            {
                                tmpAcademic.Name = studentGradeFiltersModel.AcademicPeriod.Key;
                            }
                            else
                            {
                                AcademicPeriod.Add(new AcademicPeriodFilterModel() { Id = studentGradeFiltersModel.AcademicPeriod.Value, Name = studentGradeFiltersModel.AcademicPeriod.Key });
                            }
                        }

                        if (SelectedAcademicPeriod == null)
                        {
                            SelectedAcademicPeriod = CurrentOrFirstAcademicPeriod;
                        }

                        return Task.CompletedTask;
                    }).ConfigureAwait(false);
                });
            });
        }
        /// <summary>
        /// Publishes the selected ids through WeakReferenceMessenger, so the receiving page must be
        /// registered for that message type, and then leaves the page. An id of 0 means "all".
        /// </summary>
        public async Task ApplyFilters()
        {
            // With no academic period listed (an empty answer) there is nothing to send.
            if (SelectedAcademicPeriod == null)
            {
                await NavigationService.NavigateBackAsync().ConfigureAwait(false);
                return;
            }

            // The parent message also carries display titles and asks the receiver to reload its
            // data.
            if (ReturnToStudentGrades)
            {
                var messageTransfer = new ApplyParentGradesFilter
                {
                    selectedAcademicPeriodId = SelectedAcademicPeriod.Id,
                    selectedEvaluationId = SelectedEvaluation.Id,
                    selectedGradePeriodId = SelectedGradePeriod.Id,
                    selectedLessonId = SelectedLesson.Id,
                    selectedAcademicPeriodTitle = SelectedAcademicPeriod.Name,
                    refreshData = true
                };
                // The grade-period title is only set for a real period, not for the Id 0 "all"
                // entry, so the receiver gets no title in that case.
                if (SelectedGradePeriod.Id > 0) messageTransfer.selectedGradePeriodTitle = SelectedGradePeriod.Name;
                // Sending the message
                WeakReferenceMessenger.Default.Send(messageTransfer);
            }
            else
            {
                // The teacher message carries only the four ids and no titles.
                var messageTransfer = new ApplyTeacherGradesFilter
                {
                    selectedAcademicPeriodId = SelectedAcademicPeriod.Id,
                    selectedEvaluationId = SelectedEvaluation.Id,
                    selectedGradePeriodId = SelectedGradePeriod.Id,
                    selectedLessonId = SelectedLesson.Id,
                };
                // Sending the message
                WeakReferenceMessenger.Default.Send(messageTransfer);
            }

            // Leaving this page
            await NavigationService.NavigateBackAsync().ConfigureAwait(false);

        }

        /// <summary>
        /// <para>This function runs when the Academic period combobox changes.</para>
        /// <para>It brings the values for the selected one.</para>
        /// </summary>
        public void GetOtherFilters()
        {
            // Null is ignored, so a null assignment leaves the other pickers as they were.
            if (SelectedAcademicPeriod == null)
            {
                return;
            }

            // Each list is rebuilt from scratch and always starts with an Id 0 localized "ALL"
            // entry. Other user types end up with only these entries.
            GradesPeriods.Clear();
            Lessons.Clear();
            Evaluations.Clear();
            GradesPeriods.Add(new GradesPeriodFilterModel { Id = 0, Name = LocalizeText.GetLocalize("ALL") });
            Lessons.Add(new LessonFilterModel { Id = 0, Name = LocalizeText.GetLocalize("ALL") });
            Evaluations.Add(new EvaluationFilterModel { Id = 0, Name = LocalizeText.GetLocalize("ALL") });


            // Teacher filter sets list lessons as course lessons with their own id and name
            // fields, not as key/value pairs.
            if (ApplicationContext.GetUserType() == UserType.Teacher)
            {
                var selectedFilter = teacherGradeFiltersModels.FirstOrDefault(f => f.AcademicPeriod.Value == SelectedAcademicPeriod.Id);
                foreach (var item in selectedFilter.GradePeriods)
                {
                    GradesPeriods.Add(new GradesPeriodFilterModel { Id = item.Value, Name = item.Key });
                }

                foreach (var item in selectedFilter.CourseLessons)
                {
                    Lessons.Add(new LessonFilterModel { Id = item.LessonId, Name = item.LessonName });
                }

                foreach (var item in selectedFilter.Evaluations)
                {
                    // For teachers, the evaluation key holds JSON that gives the displayed title
                    // and the evaluation type id, while the value is the id.
                    var parseItem = JsonConvert.DeserializeObject<TeacherGradesEvaluations>(item.Key);
                    Evaluations.Add(new EvaluationFilterModel { Id = item.Value, Name = parseItem.Title, EvaluationTypeId = parseItem.EvaluationTypeId });
                }
            }

            // Parent and student sets use plain key/value pairs (key = name, value = id) for all
            // three lists.
            if (ApplicationContext.GetUserType() == UserType.Parent || ApplicationContext.GetUserType() == UserType.Student)
            {
                var selectedFilter = studentGradeFiltersModels.FirstOrDefault(f => f.AcademicPeriod.Value == SelectedAcademicPeriod.Id);
                foreach (var item in selectedFilter.GradePeriods)
                {
                    GradesPeriods.Add(new GradesPeriodFilterModel { Id = item.Value, Name = item.Key });
                }

                foreach (var item in selectedFilter.Lessons)
                {
                    Lessons.Add(new LessonFilterModel { Id = item.Value, Name = item.Key });
                }

                foreach (var item in selectedFilter.Evaluations)
                {
                    Evaluations.Add(new EvaluationFilterModel { Id = item.Value, Name = item.Key });
                }
            }

            // Earlier selections are kept even though the lists were just refilled with new
            // objects; only null selections fall back to the "ALL" entry. ClearFilters sets them
            // to "ALL" explicitly after the rebuild.
            if (SelectedGradePeriod == null)
            {
                SelectedGradePeriod = GradesPeriods.FirstOrDefault(f => f.Id == 0);
            }

            if (SelectedLesson == null)
            {
                SelectedLesson = Lessons.FirstOrDefault(f => f.Id == 0);
            }

            if (SelectedEvaluation == null)
            {
                SelectedEvaluation = Evaluations.FirstOrDefault(f => f.Id == 0);
            }

        }
        #endregion
    }
}
