/*
 * Multi-tenancy settings; AccessTokenManager uses TenantIdResolveKey as the HTTP header name for
 * the tenant id.
 */
using ABPConnector.Interfaces;

namespace AbpFramework.Interfaces;

public interface IMultiTenancyConfig
{
    bool IsEnabled { get; set; }

    bool IgnoreFeatureCheckForHostUsers { get; set; }

    ITypeList<ITenantResolveContributor> Resolvers { get; }

    string TenantIdResolveKey { get; set; }
}
