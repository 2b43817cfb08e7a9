// Stand-in for the ABP framework's application-service base (Volo.Abp.Ddd.Application is not served). Its
// helpers are resolved on first use from LazyServiceProvider, which property injection sets.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Volo.Abp.Application.Services;

public interface IApplicationService : IRemoteService
{
}

public abstract class ApplicationService : IApplicationService, ITransientDependency
{
    private IStringLocalizer _localizer;

    public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

    protected Type ObjectMapperContext { get; set; }

    protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetService<IObjectMapper>(provider =>
        ObjectMapperContext == null
            ? provider.GetRequiredService<IObjectMapper>()
            : provider.GetRequiredService(typeof(IObjectMapper<>).MakeGenericType(ObjectMapperContext)));

    /// <summary>The resource whose texts L reads.</summary>
    protected Type LocalizationResource { get; set; }

    protected IStringLocalizerFactory StringLocalizerFactory => LazyServiceProvider.LazyGetRequiredService<IStringLocalizerFactory>();

    /// <summary>
    /// Without LocalizationResource, ABP uses the default resource or throws, while this stub uses
    /// the service's own type.
    /// </summary>
    protected IStringLocalizer L => _localizer ??= LocalizationResource == null
        ? StringLocalizerFactory.Create(GetType())
        : StringLocalizerFactory.Create(LocalizationResource);

    protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();

    protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();

    protected ICurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<ICurrentUser>();

    protected IClock Clock => LazyServiceProvider.LazyGetRequiredService<IClock>();

    protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();

    protected IUnitOfWorkManager UnitOfWorkManager => LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>();

    /// <summary>The unit of work begun around the call, else the ambient one (never null).</summary>
    protected IUnitOfWork CurrentUnitOfWork =>
        UnitOfWorkManager.Current ?? (UnitOfWorkManager as UnitOfWorkManager)?.Ambient;

    protected ILoggerFactory LoggerFactory => LazyServiceProvider.LazyGetRequiredService<ILoggerFactory>();

    protected ILogger Logger => LazyServiceProvider.LazyGetService<ILogger>(_ =>
        LoggerFactory?.CreateLogger(GetType().FullName!) ?? NullLogger.Instance);
}
