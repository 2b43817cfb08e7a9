namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>A property of a device.</summary>
public class GetDeviceExtendPropertyDto
{
    public Guid DeviceId { get; set; }

    public Guid PropertyId { get; set; }
}
