// Stand-in for the ABP framework's DDD domain module (Volo.Abp.Ddd.Domain is not served): registers the
// in-memory repositories, data filters, unit of work, event buses, cache, clock, Guid generator, JSON.

namespace Volo.Abp.Domain;

public class AbpDddDomainModule : AbpStandInModule
{
}
