namespace AbpFramework.Interfaces;

/// <summary>
/// One source of a tenant id, registered through IMultiTenancyConfig.Resolvers.
/// </summary>
public interface ITenantResolveContributor
{
    /// <summary>
    /// Tries to resolve tenant id.
    /// </summary>
    /// <returns>Tenant id or null.</returns>
    int? ResolveTenantId();
}
