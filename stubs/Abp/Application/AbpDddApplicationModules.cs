// Stand-in for the ABP framework's DDD application modules (Volo.Abp.Ddd.Application(.Contracts) is not served).
using Volo.Abp.AutoMapper;
using Volo.Abp.Domain;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace Volo.Abp.Application;

[DependsOn(typeof(AbpLocalizationModule))]
public class AbpDddApplicationContractsModule : AbpStandInModule
{
}

[DependsOn(typeof(AbpDddDomainModule), typeof(AbpDddApplicationContractsModule), typeof(AbpAutoMapperModule))]
public class AbpDddApplicationModule : AbpStandInModule
{
}
