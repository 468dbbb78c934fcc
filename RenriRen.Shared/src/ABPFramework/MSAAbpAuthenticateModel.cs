/*
 * Adds no members to AbpAuthenticateModel; only the ISingletonAsSelf marker differs.
 */
using AbpFramework.Models;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.ABPFramework;

public class MSAAbpAuthenticateModel : AbpAuthenticateModel, ISingletonAsSelf
{
    
}
