namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>A device with its property groups and its properties.</summary>
public class DeviceWithExtendPropertyGroupDto
{
    public string Code { get; set; }

    public string Name { get; set; }

    public List<DeviceExtendPropertyGroupDto> DeviceExtendPropertyGroups { get; set; } = new();

    public List<DeviceExtendPropertyDto> ExtendPropertyDto { get; set; } = new();
}
