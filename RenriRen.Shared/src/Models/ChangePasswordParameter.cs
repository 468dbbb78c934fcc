/*
 * Wraps an AbpAuthenticateResultModel in an immutable positional record implementing IParameters.
 */
using RenriRen.Shared.Services;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record ChangePasswordParameter(AbpAuthenticateResultModel authenticateResultModel) : IParameters
{
}
