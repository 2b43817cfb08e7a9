/*
 * Holds the two editable members of a rule, its name and its condition text.
 */
namespace Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;

/// <summary>更新设备字段报警配置</summary>
public class DeviceEarlyWarningConfigureUpdateDto
{
    public string Name { get; set; }

    public string Condition { get; set; }
}
