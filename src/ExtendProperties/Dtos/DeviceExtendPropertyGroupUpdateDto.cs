/*
 * Carries only name and description, with no device or property type member.
 */
namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>更新设备扩展属性分组</summary>
public class DeviceExtendPropertyGroupUpdateDto
{
    public string Name { get; set; }

    public string Description { get; set; }
}
