/*
 * Reports one value of one device property at a given time. It also carries the device's code and
 * name and the field's id, names and types.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>设备属性值</summary>
public class DeviceExtendPropertyValueDto
{
    public Guid DeviceId { get; set; }

    public string DeviceCode { get; set; }

    public string DeviceName { get; set; }

    public Guid FieldId { get; set; }

    public string FieldName { get; set; }

    public string DisplayName { get; set; }

    public string DataType { get; set; }

    public ExtendPropertyType PropertyType { get; set; }

    public string Value { get; set; }

    public DateTime Time { get; set; }
}
