using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;

/// <summary>设备字段报警配置</summary>
public class DeviceEarlyWarningConfigureDto : EntityDto<Guid>
{
    public string Name { get; set; }

    /// <summary>An expression over {[deviceId].[fieldId]} or %[deviceId].[fieldId]% placeholders.</summary>
    public string Condition { get; set; }

    /// <summary>The device field the rule is set on, read from the rule's entity id; none for a rule on the device itself.</summary>
    public Guid? ExtendPropertyId { get; set; }
}
