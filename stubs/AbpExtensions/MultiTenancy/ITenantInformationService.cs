// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here): who the current caller is.
using System;

namespace Jalrinix.AbpExtensions.MultiTenancy;

/// <summary>租户信息服务</summary>
public interface ITenantInformationService
{
    /// <summary>The current user's id, or null when no one is signed in.</summary>
    Guid? GetUserId();

    /// <summary>The current tenant's id, or null for the host.</summary>
    Guid? GetTenantId();
}
