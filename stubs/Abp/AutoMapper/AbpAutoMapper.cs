// Stand-in for the ABP framework's AutoMapper integration (Volo.Abp.AutoMapper is not served): one AutoMapper
// 14 configuration made of the profiles of every assembly named by AbpAutoMapperOptions.AddMaps<TModule>();
// with validate: true, those profiles' maps are asserted when the application starts.
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using AutoMapper.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.AutoMapper;

/// <summary>
/// Collects per-assembly AutoMapper configurators and the profiles to validate. A lazily built
/// singleton combines them into one MapperConfiguration and Mapper. The module touches Mapper at
/// initialization, so configuration and validation errors surface at startup. The object mappers
/// return default for a null source before mapping.
/// </summary>
public class AbpAutoMapperOptions
{
    public List<Action<IMapperConfigurationExpression>> Configurators { get; } = new();

    public HashSet<Type> ValidatingProfiles { get; } = new();

    private readonly HashSet<System.Reflection.Assembly> _assemblies = new();

    public void AddMaps<TModule>(bool validate = false)
    {
        var assembly = typeof(TModule).Assembly;
        // Adding the same module's assembly again registers no second configurator here, although
        // validation can still add its profiles.
        if (_assemblies.Add(assembly))
        {
            Configurators.Add(cfg => cfg.AddMaps(assembly));
        }
        if (validate)
        {
            foreach (var profile in assembly.GetTypes().Where(t => typeof(Profile).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                ValidatingProfiles.Add(profile);
            }
        }
    }
}

/// <summary>Builds the mapper once, from the options, and asserts the validating profiles.</summary>
public class AbpAutoMapperConfiguration : ISingletonDependency
{
    private readonly Lazy<(MapperConfiguration Configuration, IMapper Mapper)> _mapper;

    public AbpAutoMapperConfiguration(IOptions<AbpAutoMapperOptions> options, IServiceProvider serviceProvider)
    {
        _mapper = new Lazy<(MapperConfiguration, IMapper)>(() =>
        {
            var configuration = new MapperConfiguration(cfg =>
            {
                foreach (var configurator in options.Value.Configurators)
                {
                    configurator(cfg);
                }
            });
            foreach (var profile in options.Value.ValidatingProfiles)
            {
                ((IGlobalConfiguration)configuration).AssertConfigurationIsValid(profile.FullName!);
            }
            return (configuration, new Mapper(configuration, serviceProvider.GetService));
        });
    }

    public IMapper Mapper => _mapper.Value.Mapper;

    public MapperConfiguration Configuration => _mapper.Value.Configuration;
}

public class AutoMapperObjectMapper : IObjectMapper
{
    private readonly AbpAutoMapperConfiguration _configuration;

    public AutoMapperObjectMapper(AbpAutoMapperConfiguration configuration)
    {
        _configuration = configuration;
    }

    public TDestination Map<TSource, TDestination>(TSource source) =>
        source == null ? default : _configuration.Mapper.Map<TSource, TDestination>(source);

    public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) =>
        source == null ? default : _configuration.Mapper.Map(source, destination);
}

public class AutoMapperObjectMapper<TContext> : AutoMapperObjectMapper, IObjectMapper<TContext>
{
    public AutoMapperObjectMapper(AbpAutoMapperConfiguration configuration) : base(configuration)
    {
    }
}

public static class AbpAutoMapperServiceCollectionExtensions
{
    /// <summary>Makes IObjectMapper&lt;TContext&gt; map with AutoMapper.</summary>
    public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
    {
        services.Replace(ServiceDescriptor.Transient<IObjectMapper<TContext>, AutoMapperObjectMapper<TContext>>());
        return services;
    }
}

[DependsOn(typeof(Volo.Abp.Domain.AbpDddDomainModule))]
public class AbpAutoMapperModule : AbpModule
{
    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        _ = context.ServiceProvider.GetRequiredService<AbpAutoMapperConfiguration>().Mapper;
    }
}
