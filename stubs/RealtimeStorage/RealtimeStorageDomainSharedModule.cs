// Stand-in for the maker's RealtimeStorage module (realtime tag storage, not available here): its domain-shared module.
using Volo.Abp.Modularity;

namespace Jalrinix.RealtimeStorage;

public class RealtimeStorageDomainSharedModule : AbpModule
{
}
