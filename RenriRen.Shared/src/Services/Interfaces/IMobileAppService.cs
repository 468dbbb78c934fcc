/*
 * Declares the asynchronous operations that serve student, parent and teacher data: diaries,
 * grades, absences, courses, announcements, organization details, user info and notifications.
 * Most reads take a dedicated input DTO and return a ListResultDto of result DTOs. Writes take
 * DTOs or lists of DTOs and return a bare Task.
 */
using ABPConnector;
using RenriRen.Shared.Dtos;
using RDC.Maui.Common.BootStrap;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenriRen.Shared.Services.Interfaces;

/// <summary>
/// Extends ISingletonAsImplementedInterfaces, so every implementation also carries that interface
/// along with this contract.
/// </summary>
public interface IMobileAppService : ISingletonAsImplementedInterfaces
{

    Task<ListResultDto<StudentDashboardDiaryDto>> GetStudentDashboardDiary(StudentDashboardDiaryInput input);

    Task<ListResultDto<StudentDiaryDto>> GetStudentDiary(StudentDiaryInput input);

    Task<ListResultDto<ParentStudentDto>> GetParentStudents(ParentStudentInput input);

    Task<ListResultDto<StudentGradeFiltersDto>> GetStudentGradeFilters(StudentGradeFiltersInput input);

    Task<ListResultDto<StudentGradeDto>> GetStudentGrade(StudentGradeInput input);

    Task<ListResultDto<StudentAbsenceFiltersDto>> GetStudentAbsenceFilters(StudentAbsenceFiltersInput input);

    Task<ListResultDto<StudentAbsenceDto>> GetStudentAbsence(StudentAbsenceInput input);
    Task<ListResultDto<TeacherDashboardDiaryDto>> GetTeacherDashboardDiary(TeacherDashboardDiaryInput input);
    /// <summary>
    /// Returns one decimal rather than a list, and reuses the input type of
    /// GetTeacherDashboardDiary.
    /// </summary>
    Task<decimal> GetTeacherCurrentMonthHours(TeacherDashboardDiaryInput input);
    Task<ListResultDto<TeacherDiaryDto>> GetTeacherDiary(TeacherDiaryInput input);
    /// <summary>
    /// Takes a whole batch of absence records in one call and returns no result, so a failure
    /// surfaces only as a faulted task.
    /// </summary>
    Task CreateOrEditStudentAbsencesInDiary(IList<StudentAbsenceCreateDto> input);
    Task<ListResultDto<TeacherGradeDto>> GetTeacherGrades(TeacherGradeInput input);

    Task<ListResultDto<TeacherGradeFiltersDto>> GetTeacherGradeFilters(TeacherGradeFiltersInput input);
    /// <summary>
    /// Has the same input and result types as GetTeacherGradeFilters, so the signatures alone do
    /// not tell the two apart.
    /// </summary>
    Task<ListResultDto<TeacherGradeFiltersDto>> GetTeacherGradeFiltersv2(TeacherGradeFiltersInput input);
    Task CreateOrEditStudentGradesInCourse(IList<StudentGradeCreateDto> input);
    Task<ListResultDto<TeacherCoursesDto>> GetTeacherCourses(TeacherCoursesInput input);
    /// <summary>
    /// Shares its input and result types with GetTeacherCourses, and its result type with
    /// GetTeacherCourseStudents.
    /// </summary>
    Task<ListResultDto<TeacherCoursesDto>> GetTeacherCoursesOnly(TeacherCoursesInput input);

    Task<ListResultDto<TeacherCoursesDto>> GetTeacherCourseStudents(TeacherCourseStudentsInput input);
    Task CreateOrEditTeacherDiaryNotes(TeacherDiaryNotesDto input);
    Task<ListResultDto<AnnouncementsDto>> GetAnnouncements();
    Task<OrganizationDataDto> GetOrganizationData(int tenantId);
    Task<GetOrganizationPictureOutput> GetOrganizationPictureById(Guid organizationPictureId);

    Task<ListResultDto<EntityDiaryDto>> GetEntityDiary(EntityDiaryInput input);

    Task CreateOrUpdatePushNotificationRegistration(EntityPushNotificationRegistration input);
    Task<UserInfoDto> GetUserInfo(int userId);
    /// <summary>
    /// Takes a long user id while GetUserInfo takes an int.
    /// </summary>
    Task<ListResultDto<NotificationDto>> GetUserNotifications(long userId);
    Task SetUserNotifications(SetNotificationInput setNotificationInput);
}
