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
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private sealed record TenantState(Guid? Id);

    private static readonly AsyncLocal<TenantState> State = new();

    private readonly ICurrentPrincipalAccessor _principalAccessor;

    public CurrentTenant(ICurrentPrincipalAccessor principalAccessor)
    {
        _principalAccessor = principalAccessor;
    }

    /// <summary>
    /// When no Change is active, every read parses the principal's tenant claim; ABP reads only the
    /// tenant accessor's current value.
    /// </summary>
    public Guid? Id => State.Value != null
        ? State.Value.Id
        : Guid.TryParse(_principalAccessor.Principal?.FindFirst(AbpClaimTypes.TenantId)?.Value, out var id) ? id : null;

    public IDisposable Change(Guid? id)
    {
        var previous = State.Value;
        State.Value = new TenantState(id);
        return new DisposeAction(() => State.Value = previous);
    }
}
