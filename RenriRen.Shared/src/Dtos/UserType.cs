/*
 * User roles numbered from 1, so a default zero matches no role.
 */
namespace RenriRen.Shared.Dtos;

public enum UserType
{
    Student = 1,
    Teacher = 2,
    Parent = 3
}
