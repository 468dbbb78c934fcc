/*
 * Tenant availability results numbered from 1, so a default zero matches no member.
 */
namespace AbpFramework.Models;

public enum TenantAvailabilityState
{
    Available = 1,
    InActive = 2,
    NotFound = 3
}
