using Volo.Abp.Modularity;

namespace Jalrinix.EquipmentManagement.Host;

/// <summary>
/// The host's start module: the application module and, through it, the stand-ins.
/// </summary>
[DependsOn(typeof(EquipmentManagementApplicationModule))]
public class EquipmentManagementHostModule : AbpModule
{
}
