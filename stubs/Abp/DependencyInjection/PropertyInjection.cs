// Stand-in for the property injection ABP gets from Autofac (Volo.Abp.Autofac is not served; MS DI injects
// constructors only): sets resolvable public properties still null or NullLogger; [DisablePropertyInjection] opts out.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace Volo.Abp.DependencyInjection;

/// <summary>
/// The service-provider factory first lets the event handler registry scan the collection. It then
/// replaces descriptors of concrete, non-keyed implementation types that have injectable properties
/// with factories. These factories construct via ActivatorUtilities and fill each still-unset
/// property whose type the provider reports as a registered service.
/// </summary>
public class AbpPropertyInjectionServiceProviderFactory : IServiceProviderFactory<IServiceCollection>
{
    public IServiceCollection CreateBuilder(IServiceCollection services) => services;

    public IServiceProvider CreateServiceProvider(IServiceCollection containerBuilder)
    {
        containerBuilder.GetSingletonInstanceOrNull<Volo.Abp.EventBus.EventHandlerTypeRegistry>()?.AddFrom(containerBuilder);
        AbpPropertyInjection.Apply(containerBuilder);
        return containerBuilder.BuildServiceProvider();
    }
}

public static class AbpPropertyInjection
{
    private static readonly string[] FrameworkAssemblyPrefixes =
        { "Microsoft.", "System.", "Volo.Abp", "AutoMapper", "Newtonsoft.", "EPPlus", "netstandard", "mscorlib" };

    private static readonly ConcurrentDictionary<Type, PropertyInfo[]> Properties = new();

    /// <summary>Rewrites the descriptors of classes with injectable properties (idempotent).</summary>
    public static void Apply(IServiceCollection services)
    {
        for (var i = 0; i < services.Count; i++)
        {
            var descriptor = services[i];
            var type = descriptor.IsKeyedService ? null : descriptor.ImplementationType;
            if (type == null || type.IsGenericTypeDefinition || type.IsAbstract || GetInjectableProperties(type).Length == 0)
            {
                continue;
            }
            services[i] = ServiceDescriptor.Describe(descriptor.ServiceType, sp => Create(sp, type), descriptor.Lifetime);
        }
    }

    public static object Create(IServiceProvider serviceProvider, Type type) =>
        InjectProperties(serviceProvider, ActivatorUtilities.CreateInstance(serviceProvider, type));

    public static object InjectProperties(IServiceProvider serviceProvider, object instance)
    {
        var isService = serviceProvider.GetService<IServiceProviderIsService>();
        foreach (var property in GetInjectableProperties(instance.GetType()))
        {
            if (isService != null && !isService.IsService(property.PropertyType))
            {
                continue;
            }
            object current;
            try
            {
                current = property.GetValue(instance);
            }
            catch
            {
                continue;
            }
            if (current != null && !current.GetType().Name.StartsWith(nameof(NullLogger), StringComparison.Ordinal))
            {
                continue;
            }
            var value = serviceProvider.GetService(property.PropertyType);
            if (value != null)
            {
                property.SetValue(instance, value);
            }
        }
        return instance;
    }

    private static PropertyInfo[] GetInjectableProperties(Type type) =>
        Properties.GetOrAdd(type, t =>
            IsFrameworkType(t) || t.IsDefined(typeof(DisablePropertyInjectionAttribute), true)
                ? Array.Empty<PropertyInfo>()
                : t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.SetMethod is { IsPublic: true } && p.GetMethod is { IsPublic: true }
                                && p.GetIndexParameters().Length == 0
                                && !p.PropertyType.IsValueType && p.PropertyType != typeof(string)
                                && !p.IsDefined(typeof(DisablePropertyInjectionAttribute), true))
                    .ToArray());

    private static bool IsFrameworkType(Type type)
    {
        var name = type.Assembly.GetName().Name ?? string.Empty;
        return FrameworkAssemblyPrefixes.Any(prefix => name.StartsWith(prefix, StringComparison.Ordinal));
    }
}
