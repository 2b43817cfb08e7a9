using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace Jalrinix.EquipmentManagement;

/// <summary>
/// The module's domain: devices, their data-source tags, data sources, status configurations,
/// repositories and managers (registered by convention).
/// </summary>
[DependsOn(
    typeof(AbpDddDomainModule)
    )]
public class EquipmentManagementDomainModule : AbpModule
{
}
