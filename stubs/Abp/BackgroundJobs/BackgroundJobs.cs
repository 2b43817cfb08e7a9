// Stand-in for the ABP framework's background jobs (Volo.Abp.BackgroundJobs is not served): EnqueueAsync
// runs the job on the thread pool, after the delay, in its own DI scope, without the caller's user/tenant.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;

namespace Volo.Abp.BackgroundJobs;

/// <summary>
/// Defines job types and a manager that finds the job type registered for the argument type,
/// returns a new GUID id at once, and runs the job in the background.
/// </summary>
public enum BackgroundJobPriority : byte
{
    Low = 5,
    BelowNormal = 10,
    Normal = 15,
    AboveNormal = 20,
    High = 25
}

public interface IAsyncBackgroundJob<in TArgs>
{
    Task ExecuteAsync(TArgs args);
}

public abstract class AsyncBackgroundJob<TArgs> : IAsyncBackgroundJob<TArgs>
{
    /// <summary>Property-injected; NullLogger until then.</summary>
    public ILogger<AsyncBackgroundJob<TArgs>> Logger { get; set; }

    protected AsyncBackgroundJob()
    {
        Logger = NullLogger<AsyncBackgroundJob<TArgs>>.Instance;
    }

    public abstract Task ExecuteAsync(TArgs args);
}

public interface IBackgroundJobManager
{
    Task<string> EnqueueAsync<TArgs>(TArgs args, BackgroundJobPriority priority = BackgroundJobPriority.Normal, TimeSpan? delay = null);
}

public class BackgroundJobManager : IBackgroundJobManager, ISingletonDependency
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly EventHandlerTypeRegistry _registry;
    private readonly ILogger<BackgroundJobManager> _logger;

    public BackgroundJobManager(IServiceScopeFactory scopeFactory, EventHandlerTypeRegistry registry, ILogger<BackgroundJobManager> logger)
    {
        _scopeFactory = scopeFactory;
        _registry = registry;
        _logger = logger;
    }

    public Task<string> EnqueueAsync<TArgs>(TArgs args, BackgroundJobPriority priority = BackgroundJobPriority.Normal, TimeSpan? delay = null)
    {
        // Priority is ignored here and nothing is persisted. A job that throws is logged once and
        // dropped, whereas ABP's default manager stores jobs and retries failed ones.
        var (jobType, jobInterface) = _registry.Find(typeof(IAsyncBackgroundJob<>), typeof(TArgs)).FirstOrDefault();
        if (jobType == null)
        {
            throw new AbpException("No background job is registered for args type " + typeof(TArgs).AssemblyQualifiedName);
        }

        var jobId = Guid.NewGuid().ToString();
        using (ExecutionContext.SuppressFlow())
        {
            Task.Run(async () =>
            {
                try
                {
                    if (delay is { } wait && wait > TimeSpan.Zero)
                    {
                        await Task.Delay(wait).ConfigureAwait(false);
                    }
                    using var scope = _scopeFactory.CreateScope();
                    var job = EventHandlerTypeRegistry.Resolve(scope.ServiceProvider, jobType);
                    await EventHandlerTypeRegistry.InvokeAsync(jobInterface, "ExecuteAsync", job, args).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Background job {JobType} ({JobId}) failed", jobType.FullName, jobId);
                }
            });
        }
        return Task.FromResult(jobId);
    }
}

public class AbpBackgroundJobsModule : AbpStandInModule
{
}
