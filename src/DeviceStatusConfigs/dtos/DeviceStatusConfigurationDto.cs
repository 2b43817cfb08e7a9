/*
 * Output of a status configuration: its expression and status value, with the status's name
 * alongside its id.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs.dtos;

/// <summary>设备状态配置</summary>
public class DeviceStatusConfigurationDto : EntityDto<Guid>
{
    public string Expressions { get; set; }

    public string Value { get; set; }

    public Guid DeviceStatuId { get; set; }

    public string DeviceStatusName { get; set; }
}
