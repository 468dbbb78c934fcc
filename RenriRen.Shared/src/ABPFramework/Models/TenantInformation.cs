namespace AbpFramework.Models;

/// <summary>
/// Asks whether a school exists by its tenancy name (the first four characters of the account code).
/// </summary>
public class IsTenantAvailableInput
{
    public string TenancyName { get; set; }
}

/// <summary>
/// TenantId is set only when State is Available; ServerRootAddress is the school's own server.
/// </summary>
public class IsTenantAvailableOutput
{
    public TenantAvailabilityState State { get; set; }

    public int? TenantId { get; set; }

    public string ServerRootAddress { get; set; }

    public string OrganizationName { get; set; }
}

/// <summary>
/// The chosen school; a TenantId of zero or less counts as no tenant.
/// </summary>
public class TenantInformation
{
    public string TenancyName { get; set; }

    public string OrganizationName { get; set; }

    public int TenantId { get; set; }
}
