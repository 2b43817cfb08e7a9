// Stand-in for the ABP framework's DDD domain module (Volo.Abp.Ddd.Domain is not served): registers the
// in-memory repositories, data filters, unit of work, event buses, cache, clock, Guid generator, JSON.
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain;

public class AbpDddDomainModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context) => AbpStandIns.PreConfigure(context.Services);

    public override void ConfigureServices(ServiceConfigurationContext context) => AbpStandIns.Configure(context.Services);

    public override void PostConfigureServices(ServiceConfigurationContext context) => AbpStandIns.PostConfigure(context.Services);
}
