/*
 * Holds the app's multi-tenancy settings: tenancy is on by default, the tenant id travels under
 * the "Abp.TenantId" key, and tenant resolvers are kept as a list of types. TypeList adds generic
 * Add, Contains and Remove that act on typeof(T), limited to subtypes of TBaseType.
 */
using System.Collections.ObjectModel;
using ABPConnector.Interfaces;
using AbpFramework.Interfaces;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.ABPFramework;

public class MultiTenancyConfig : IMultiTenancyConfig, ISingletonAsImplementedInterfaces
{
    public bool IsEnabled { get; set; } = true;

    public bool IgnoreFeatureCheckForHostUsers { get; set; }

    public ITypeList<ITenantResolveContributor> Resolvers { get; } = new TypeList<ITenantResolveContributor>();

    /// <summary>The header that carries the tenant's id.</summary>
    public string TenantIdResolveKey { get; set; } = "Abp.TenantId";
}

public class TypeList<TBaseType> : Collection<Type>, ITypeList<TBaseType>
{
    public void Add<T>() where T : TBaseType => Add(typeof(T));

    public bool Contains<T>() where T : TBaseType => Contains(typeof(T));

    public void Remove<T>() where T : TBaseType => Remove(typeof(T));
}
