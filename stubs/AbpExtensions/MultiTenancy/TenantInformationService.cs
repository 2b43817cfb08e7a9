// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here): reads ICurrentUser / ICurrentTenant.
using System;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Users;

namespace Jalrinix.AbpExtensions.MultiTenancy;

public class TenantInformationService : ITenantInformationService, ITransientDependency
{
    private readonly ICurrentUser _currentUser;
    private readonly ICurrentTenant _currentTenant;

    public TenantInformationService(ICurrentUser currentUser, ICurrentTenant currentTenant)
    {
        _currentUser = currentUser;
        _currentTenant = currentTenant;
    }

    public Guid? GetUserId()
    {
        return _currentUser.Id;
    }

    public Guid? GetTenantId()
    {
        return _currentTenant.Id;
    }
}
