using Jalrinix.PositionManagement.Positions;
using Volo.Abp.Modularity;

namespace Jalrinix.EquipmentManagement.Host;

/// <summary>
/// The host's start module: the application module and, through it, the stand-ins; the position module
/// that collects the position businesses.
/// </summary>
[DependsOn(typeof(EquipmentManagementApplicationModule), typeof(PositionManagementModule))]
public class EquipmentManagementHostModule : AbpModule
{
}
