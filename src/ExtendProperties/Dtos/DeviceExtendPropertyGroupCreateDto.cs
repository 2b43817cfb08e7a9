/*
 * Input for a new property group: the device it belongs to, its property type, name and
 * description.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>创建设备扩展属性分组</summary>
public class DeviceExtendPropertyGroupCreateDto
{
    public Guid DeviceId { get; set; }

    public ExtendPropertyType PropertyType { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }
}
