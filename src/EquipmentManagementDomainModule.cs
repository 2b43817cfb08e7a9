/*
 * Adds nothing itself and only declares a dependency on ABP's DDD domain module.
 */
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace Jalrinix.EquipmentManagement;

[DependsOn(
    typeof(AbpDddDomainModule)
    )]
public class EquipmentManagementDomainModule : AbpModule
{
}
