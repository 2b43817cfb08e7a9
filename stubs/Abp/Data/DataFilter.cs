// Stand-in for the ABP framework's data filters (Volo.Abp.Data is not served). The in-memory
// repositories read IDataFilter<ISoftDelete> and IDataFilter<IMultiTenant>; state is per async flow.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Data;

/// <summary>
/// Per-filter-type enable/disable switches held in AsyncLocal state. Disposing the returned handle
/// restores the previous value for the current async flow.
/// </summary>
public interface IDataFilter
{
    IDisposable Enable<TFilter>() where TFilter : class;

    IDisposable Disable<TFilter>() where TFilter : class;

    bool IsEnabled<TFilter>() where TFilter : class;
}

public interface IDataFilter<TFilter> where TFilter : class
{
    IDisposable Enable();

    IDisposable Disable();

    bool IsEnabled { get; }
}

public class DataFilter : IDataFilter, ISingletonDependency
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ConcurrentDictionary<Type, object> _filters = new();

    public DataFilter(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IDisposable Enable<TFilter>() where TFilter : class => GetFilter<TFilter>().Enable();

    public IDisposable Disable<TFilter>() where TFilter : class => GetFilter<TFilter>().Disable();

    public bool IsEnabled<TFilter>() where TFilter : class => GetFilter<TFilter>().IsEnabled;

    private IDataFilter<TFilter> GetFilter<TFilter>() where TFilter : class =>
        (IDataFilter<TFilter>)_filters.GetOrAdd(typeof(TFilter), _ => _serviceProvider.GetRequiredService<IDataFilter<TFilter>>());
}

/// <summary>Registered as an open-generic singleton; every filter starts enabled.</summary>
public class DataFilter<TFilter> : IDataFilter<TFilter> where TFilter : class
{
    private readonly AsyncLocal<bool?> _enabled = new();

    /// <summary>
    /// A filter with no value set reads as enabled. AbpDataFilterOptions default states are not
    /// consulted, unlike in ABP.
    /// </summary>
    public bool IsEnabled => _enabled.Value ?? true;

    public IDisposable Enable() => Set(true);

    public IDisposable Disable() => Set(false);

    private IDisposable Set(bool enabled)
    {
        var previous = _enabled.Value;
        _enabled.Value = enabled;
        return new DisposeAction(() => _enabled.Value = previous);
    }
}
