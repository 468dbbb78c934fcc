/*
 * Registers eleven source-to-target type pairs with TinyMapper, source first, so that the Dto and
 * persistence types can later be mapped onto the app's own model types.
 */
using AbpFramework.Models;
using Nelibur.ObjectMapper;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.MigrationModels;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services;

namespace RenriRen.Shared.Mappers;

/// <summary>
/// The object maps the app uses: TinyMapper maps only pairs bound beforehand, so this runs once at
/// start.
/// </summary>
public static class MapperBinds
{
    public static void Bind()
    {
        TinyMapper.Bind<AuthenticateResultPersistanceModel, AbpAuthenticateResultModel>();
        TinyMapper.Bind<TenantInformationPersistanceModel, TenantInformation>();
        TinyMapper.Bind<CurrentLoginInformationPersistanceModel, GetCurrentLoginInformationsOutput>();
        // Four diary types all map onto the one DiaryModel: the teacher and student lists and
        // their items. TinyMapper matches properties by name, so a property that a source lacks
        // stays at its default.
        TinyMapper.Bind<TeacherDiaryDto, DiaryModel>();
        TinyMapper.Bind<StudentDiaryDto, DiaryModel>();
        TinyMapper.Bind<TeacherDiaryItem, DiaryModel>();
        TinyMapper.Bind<StudentDiaryItem, DiaryModel>();
        TinyMapper.Bind<StudentAbsenceDto, StudentAbsenceModel>();
        TinyMapper.Bind<StudentGradeDto, StudentGradeModel>();
        TinyMapper.Bind<ParentStudentDto, ParentStudentModel>();
        TinyMapper.Bind<TeacherGradeDto, TeacherGradeModel>();
    }
}
