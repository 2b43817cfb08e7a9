// Stand-in for the ABP framework's multi-tenancy (Volo.Abp.MultiTenancy is not served): the principal's tenant
// claim unless ICurrentTenant.Change (or IUnitOfWork.SetTenantId) overrides it until disposed.
using System;
using System.Threading;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Security.Claims;

namespace Volo.Abp.MultiTenancy;

public interface IMultiTenant
{
    Guid? TenantId { get; }
}

public interface ICurrentTenant
{
    bool IsAvailable { get; }

    Guid? Id { get; }

    string Name { get; }

    IDisposable Change(Guid? id, string name = null);
}

public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private sealed record TenantState(Guid? Id, string Name);

    private static readonly AsyncLocal<TenantState> State = new();

    private readonly ICurrentPrincipalAccessor _principalAccessor;

    public CurrentTenant(ICurrentPrincipalAccessor principalAccessor)
    {
        _principalAccessor = principalAccessor;
    }

    public bool IsAvailable => Id.HasValue;

    public Guid? Id => State.Value != null
        ? State.Value.Id
        : Guid.TryParse(_principalAccessor.Principal?.FindFirst(AbpClaimTypes.TenantId)?.Value, out var id) ? id : null;

    public string Name => State.Value?.Name;

    public IDisposable Change(Guid? id, string name = null)
    {
        var previous = State.Value;
        State.Value = new TenantState(id, name);
        return new DisposeAction(() => State.Value = previous);
    }
}
