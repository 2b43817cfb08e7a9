// Stand-in glue for the ABP framework packages that are not served: the registrations every stand-in module
// shares (each ABP stand-in module calls these; each runs once per service collection).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Volo.Abp.AutoMapper;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.InMemory;
using Volo.Abp.EventBus;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp;

public static class AbpStandIns
{
    private sealed class Configured
    {
    }

    public static void PreConfigure(IServiceCollection services)
    {
        if (services.IsAdded<EventHandlerTypeRegistry>())
        {
            return;
        }
        services.AddSingleton(new EventHandlerTypeRegistry());
        services.AddSingleton<IServiceProviderFactory<IServiceCollection>>(new AbpPropertyInjectionServiceProviderFactory());
    }

    public static void Configure(IServiceCollection services)
    {
        PreConfigure(services);
        if (services.IsAdded<Configured>())
        {
            return;
        }
        services.AddSingleton(new Configured());
        services.TryAdd(ServiceDescriptor.Transient(typeof(IRepository<,>), typeof(InMemoryRepository<,>)));
        services.TryAdd(ServiceDescriptor.Singleton(typeof(IDataFilter<>), typeof(DataFilter<>)));
        services.TryAdd(ServiceDescriptor.Transient(typeof(IDistributedCache<>), typeof(DistributedCache<>)));
        services.AddDistributedMemoryCache();
        services.TryAdd(ServiceDescriptor.Transient<IObjectMapper, AutoMapperObjectMapper>());
        services.TryAdd(ServiceDescriptor.Transient(typeof(IObjectMapper<>), typeof(AutoMapperObjectMapper<>)));
        services.Replace(ServiceDescriptor.Singleton<IStringLocalizerFactory, AbpStringLocalizerFactory>());
        services.TryAdd(ServiceDescriptor.Transient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>)));
    }

    public static void PostConfigure(IServiceCollection services)
    {
        Configure(services);
        services.GetSingletonInstance<EventHandlerTypeRegistry>().AddFrom(services);
        AbpPropertyInjection.Apply(services);
    }
}

/// <summary>Base of the ABP stand-in modules: each registers the shared stand-ins above.</summary>
public abstract class AbpStandInModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context) => AbpStandIns.PreConfigure(context.Services);

    public override void ConfigureServices(ServiceConfigurationContext context) => AbpStandIns.Configure(context.Services);

    public override void PostConfigureServices(ServiceConfigurationContext context) => AbpStandIns.PostConfigure(context.Services);
}
