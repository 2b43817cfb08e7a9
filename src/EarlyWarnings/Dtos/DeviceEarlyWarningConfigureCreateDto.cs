namespace Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;

/// <summary>创建设备字段报警配置</summary>
public class DeviceEarlyWarningConfigureCreateDto
{
    public Guid DeviceId { get; set; }

    public Guid? ExtendPropertyId { get; set; }

    /// <summary>Unique per device field.</summary>
    public string Name { get; set; }

    /// <summary>An expression over {[deviceId].[fieldId]} placeholders.</summary>
    public string Condition { get; set; }
}
