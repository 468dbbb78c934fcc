/*
 * Resets a password from ResetPasswordInput and returns ResetPasswordOutput asynchronously.
 */
using System.Threading.Tasks;
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Services.Interfaces;

public interface IAccountAppService
{
    Task<ResetPasswordOutput> ResetPassword(ResetPasswordInput input);
}
