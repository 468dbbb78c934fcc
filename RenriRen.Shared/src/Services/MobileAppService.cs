/*
 * Client-side wrapper for the server's mobile endpoints, covering student, parent and teacher
 * screens plus announcements, organization data, user info and notifications. Every method builds
 * its route with the inherited GetEndpoint from the fixed segment Mobile and a name matching the
 * method, then hands the route and its input to the shared AbpApiClient: reads go through
 * GetAsync, writes through PostAsync. No state is kept besides the client, and no method inspects
 * or changes a result before returning it.
 */
using ABPConnector;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Services
{
    public class MobileAppService : AppServiceBase, IMobileAppService, ISingletonAsImplementedInterfaces
    {
        /// <summary>
        /// Shared by every route below, so changing it moves all of them at once.
        /// </summary>
        private const string serviceUrlSegment = "Mobile";

        #region Properties
        /// <summary>
        /// Set once through the constructor, and every request in the class goes through it.
        /// </summary>
        AbpApiClient ApiClient { get; set; }
        #endregion

        public MobileAppService(AbpApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        #region STUDENT

        #region DASHBOARD APP

        public async Task<ListResultDto<StudentDashboardDiaryDto>> GetStudentDashboardDiary(StudentDashboardDiaryInput input)
        {
            // The endpoint name string must match the server action; renaming the C# method alone
            // does not change the route.
            return await ApiClient.GetAsync<ListResultDto<StudentDashboardDiaryDto>>(GetEndpoint(serviceUrlSegment, "GetStudentDashboardDiary"), input);
        }
        #endregion



        public async Task<ListResultDto<StudentDiaryDto>> GetStudentDiary(StudentDiaryInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<StudentDiaryDto>>(GetEndpoint(serviceUrlSegment, "GetStudentDiary"), input);
        }

        #region PARENT
        public async Task<ListResultDto<ParentStudentDto>> GetParentStudents(ParentStudentInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<ParentStudentDto>>(GetEndpoint(serviceUrlSegment, "GetParentStudents"), input);
        }
        #endregion

        #region GRAD
        public async Task<ListResultDto<StudentGradeFiltersDto>> GetStudentGradeFilters(StudentGradeFiltersInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<StudentGradeFiltersDto>>(GetEndpoint(serviceUrlSegment, "GetStudentGradeFilters"), input);
        }

        public async Task<ListResultDto<StudentGradeDto>> GetStudentGrade(StudentGradeInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<StudentGradeDto>>(GetEndpoint(serviceUrlSegment, "GetStudentGrade"), input);
        }
        #endregion


        #region ABSENCE
        public async Task<ListResultDto<StudentAbsenceFiltersDto>> GetStudentAbsenceFilters(StudentAbsenceFiltersInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<StudentAbsenceFiltersDto>>(GetEndpoint(serviceUrlSegment, "GetStudentAbsenceFilters"), input);
        }

        public async Task<ListResultDto<StudentAbsenceDto>> GetStudentAbsence(StudentAbsenceInput input)
        {
            // Unlike the other reads here, this passes false as a third argument to GetAsync;
            // GetUserNotifications is the only other call that does.
            return await ApiClient.GetAsync<ListResultDto<StudentAbsenceDto>>(GetEndpoint(serviceUrlSegment, "GetStudentAbsence"), input, false);
        }
        #endregion

        #endregion




        #region TEACHER

        #region DASHBOARD APP

        /// <summary>
        /// The hours call below reuses this same input type for a different endpoint.
        /// </summary>
        public async Task<ListResultDto<TeacherDashboardDiaryDto>> GetTeacherDashboardDiary(TeacherDashboardDiaryInput input)
        {

            return await ApiClient.GetAsync<ListResultDto<TeacherDashboardDiaryDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherDashboardDiary"), input);
        }
        #endregion

        public async Task<decimal> GetTeacherCurrentMonthHours(TeacherDashboardDiaryInput input)
        {
            // The response is read as a bare decimal rather than a ListResultDto.
            return await ApiClient.GetAsync<decimal>(GetEndpoint(serviceUrlSegment, "GetTeacherCurrentMonthHours"), input);
        }

        #region DIARY
        public async Task<ListResultDto<TeacherDiaryDto>> GetTeacherDiary(TeacherDiaryInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherDiaryDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherDiary"), input);
        }

        #region ABSENCES
        /// <summary>
        /// Sends the whole list in one post, and nothing from the response is returned.
        /// </summary>
        public async Task CreateOrEditStudentAbsencesInDiary(IList<StudentAbsenceCreateDto> input)
        {
            await ApiClient.PostAsync(GetEndpoint(serviceUrlSegment, "CreateOrEditStudentAbsencesInDiary"), input);

        }
        #endregion
        #endregion

        #region GRADES
        public async Task<ListResultDto<TeacherGradeDto>> GetTeacherGrades(TeacherGradeInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherGradeDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherGrades"), input);
        }

        public async Task<ListResultDto<TeacherGradeFiltersDto>> GetTeacherGradeFilters(TeacherGradeFiltersInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherGradeFiltersDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherGradeFilters"), input);
        }

        /// <summary>
        /// A separate server action from GetTeacherGradeFilters that takes and returns the same
        /// types.
        /// </summary>
        public async Task<ListResultDto<TeacherGradeFiltersDto>> GetTeacherGradeFiltersv2(TeacherGradeFiltersInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherGradeFiltersDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherGradeFiltersv2"), input);
        }

        /// <summary>
        /// Like the absence save, the grade list goes in a single post with no value returned.
        /// </summary>
        public async Task CreateOrEditStudentGradesInCourse(IList<StudentGradeCreateDto> input)
        {
            await ApiClient.PostAsync(GetEndpoint(serviceUrlSegment, "CreateOrEditStudentGradesInCourse"), input);

        }

        #endregion

        #region COURSES
        public async Task<ListResultDto<TeacherCoursesDto>> GetTeacherCourses(TeacherCoursesInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherCoursesDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherCourses"), input);
        }

        /// <summary>
        /// Same input and output types as GetTeacherCourses; only the endpoint name differs.
        /// </summary>
        public async Task<ListResultDto<TeacherCoursesDto>> GetTeacherCoursesOnly(TeacherCoursesInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherCoursesDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherCoursesOnly"), input);
        }

        /// <summary>
        /// Reads the same TeacherCoursesDto list type as the two course calls, but from its own
        /// endpoint and with its own input.
        /// </summary>
        public async Task<ListResultDto<TeacherCoursesDto>> GetTeacherCourseStudents(TeacherCourseStudentsInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<TeacherCoursesDto>>(GetEndpoint(serviceUrlSegment, "GetTeacherCourseStudents"), input);
        }
        #endregion

    
        /// <summary>
        /// Posts one notes object rather than a list.
        /// </summary>
        public async Task CreateOrEditTeacherDiaryNotes(TeacherDiaryNotesDto input)
        {
            await ApiClient.PostAsync(GetEndpoint(serviceUrlSegment, "CreateOrEditTeacherDiaryNotes"), input);
        }
        #endregion

        #region OTHERS

        public async Task<ListResultDto<AnnouncementsDto>> GetAnnouncements()
        {
            // The only call here with no input argument.
            return await ApiClient.GetAsync<ListResultDto<AnnouncementsDto>>(GetEndpoint(serviceUrlSegment, "GetAnnouncements"));
        }

        public async Task<OrganizationDataDto> GetOrganizationData(int tenantId)
        {
            // The single id is wrapped in an anonymous object with the property TenantId, standing
            // in for an input DTO; the picture and user info calls follow the same pattern with Id
            // and UserId.
            return await ApiClient.GetAsync<OrganizationDataDto>(GetEndpoint(serviceUrlSegment, "GetOrganizationData"), new
            {
                TenantId = tenantId
            });
        }

        public async Task<GetOrganizationPictureOutput> GetOrganizationPictureById(Guid organizationPictureId)
        {
            return await ApiClient.GetAsync<GetOrganizationPictureOutput>(GetEndpoint(serviceUrlSegment, "GetOrganizationPictureById"), new
            {
                Id = organizationPictureId
            });
        }
        #endregion



        public async Task<ListResultDto<EntityDiaryDto>> GetEntityDiary(EntityDiaryInput input)
        {
            return await ApiClient.GetAsync<ListResultDto<EntityDiaryDto>>(GetEndpoint(serviceUrlSegment, "GetEntityDiary"), input);
        }

        /// <summary>
        /// Posts the registration and returns nothing to the caller.
        /// </summary>
        public async Task CreateOrUpdatePushNotificationRegistration(EntityPushNotificationRegistration input)
        {
            await ApiClient.PostAsync(GetEndpoint(serviceUrlSegment, "CreateOrUpdatePushNotificationRegistration"), input);
        }


        #region USER INFO
        public async Task<UserInfoDto> GetUserInfo(int userId)
        {
            return await ApiClient.GetAsync<UserInfoDto>(GetEndpoint(serviceUrlSegment, "GetUserInfo"), new
            {
                UserId = userId
            });
        }

        public async Task<ListResultDto<NotificationDto>> GetUserNotifications(long userId)
        {
            // The long id goes out under the property name Id, not UserId as in GetUserInfo. Like
            // GetStudentAbsence, this passes false as the third argument, and
            // ConfigureAwait(false) lets the continuation resume off the caller's context.
            return await ApiClient.GetAsync<ListResultDto<NotificationDto>>(GetEndpoint(serviceUrlSegment, "GetUserNotifications"), new
            {
                Id = userId
            }, false).ConfigureAwait(false);
        }

        public async Task SetUserNotifications(SetNotificationInput setNotificationInput)
        {
            // Posts with object as the result type and discards whatever comes back.
            await ApiClient.PostAsync<object>(GetEndpoint(serviceUrlSegment, "SetUserNotifications"), setNotificationInput).ConfigureAwait(false);
        }
        #endregion



    }
}
