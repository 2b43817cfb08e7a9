// Stand-in for the ABP framework's unit of work (Volo.Abp.Uow is not served): a scope without transactions.
// Begin pushes it as Current, Dispose pops it.
using System;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Users;

namespace Volo.Abp.Uow;

public interface IUnitOfWork : IDisposable
{
    IUnitOfWork Outer { get; }

    Task CompleteAsync(CancellationToken cancellationToken = default);

    IDisposable SetTenantId(Guid? tenantId);

    IDisposable SetUserId(Guid? userId);
}

public interface IUnitOfWorkManager
{
    IUnitOfWork Current { get; }

    IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false);
}

/// <summary>Plain marker (no interception here).</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
public class UnitOfWorkAttribute : Attribute
{
}

public class UnitOfWork : IUnitOfWork
{
    private readonly ICurrentTenant _currentTenant;
    private readonly CurrentUser _currentUser;
    private readonly Action<UnitOfWork> _onDispose;

    public IUnitOfWork Outer { get; }

    public bool IsDisposed { get; private set; }

    internal UnitOfWork(IUnitOfWork outer, ICurrentTenant currentTenant, CurrentUser currentUser, Action<UnitOfWork> onDispose)
    {
        Outer = outer;
        _currentTenant = currentTenant;
        _currentUser = currentUser;
        _onDispose = onDispose;
    }

    /// <summary>
    /// Does nothing, whereas ABP's unit of work saves pending database changes and commits its
    /// transaction here.
    /// </summary>
    public Task CompleteAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

    public IDisposable SetTenantId(Guid? tenantId) => _currentTenant.Change(tenantId);

    public IDisposable SetUserId(Guid? userId) => _currentUser.ChangeUserId(userId);

    public void Dispose()
    {
        if (IsDisposed)
        {
            return;
        }
        IsDisposed = true;
        _onDispose?.Invoke(this);
    }
}

public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
{
    private readonly AsyncLocal<UnitOfWork> _current = new();
    private readonly ICurrentTenant _currentTenant;
    private readonly CurrentUser _currentUser;

    public UnitOfWorkManager(ICurrentTenant currentTenant, CurrentUser currentUser)
    {
        _currentTenant = currentTenant;
        _currentUser = currentUser;
        Ambient = new UnitOfWork(null, currentTenant, currentUser, null);
    }

    public IUnitOfWork Current
    {
        get
        {
            var uow = _current.Value;
            while (uow != null && uow.IsDisposed)
            {
                uow = (UnitOfWork)uow.Outer;
            }
            return uow;
        }
    }

    /// <summary>What ApplicationService.CurrentUnitOfWork gives when no unit of work was begun.</summary>
    internal IUnitOfWork Ambient { get; }

    /// <summary>
    /// isTransactional is ignored and no transaction is ever opened; ABP starts one when it is
    /// true.
    /// </summary>
    public IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false)
    {
        var outer = Current;
        if (outer != null && !requiresNew)
        {
            return new UnitOfWork(outer, _currentTenant, _currentUser, null);
        }
        var uow = new UnitOfWork(outer, _currentTenant, _currentUser, u =>
        {
            if (_current.Value == u)
            {
                _current.Value = (UnitOfWork)u.Outer;
            }
        });
        _current.Value = uow;
        return uow;
    }
}
