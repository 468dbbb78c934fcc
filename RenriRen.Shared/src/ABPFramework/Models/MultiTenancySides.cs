using System;

namespace AbpFramework.Models;

/// <summary>
/// Used to specify which side of the multi-tenancy a class or method belongs to.
/// </summary>
[Flags]
public enum MultiTenancySides : byte
{
    /// <summary>
    /// Single tenant side is specifically for applications that will be used by at most one tenant.
    /// </summary>
    Tenant = 1,

    /// <summary>
    /// Host side.
    /// </summary>
    Host = 2,

    /// <summary>
    /// Both sides.
    /// </summary>
    Both = Tenant | Host
}
