/*
 * Wraps an AbpRegisterModel in an immutable positional record implementing IParameters.
 */
using AbpFramework.Models;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record RegisterParameter(AbpRegisterModel abpRegisterModel) : IParameters
{
}
