namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs.dtos;

/// <summary>创建或更新设备状态配置</summary>
public class CreateUpdateDeviceStatusConfigurationDto
{
    /// <summary>判断表达式</summary>
    public string Expressions { get; set; }

    /// <summary>状态值</summary>
    public string Value { get; set; }

    /// <summary>运行状态(基础数据)Id</summary>
    public Guid DeviceStatuId { get; set; }
}
