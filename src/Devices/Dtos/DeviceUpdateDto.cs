namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>修改设备; a null Position keeps the device's Location and Geometry.</summary>
public class DeviceUpdateDto : DeviceCreateDto
{
    public bool Critical { get; set; }
}
