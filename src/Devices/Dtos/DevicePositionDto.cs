namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>设备位置</summary>
public class DevicePositionDto
{
    /// <summary>位置 (stored as Device.Location)</summary>
    public string Map { get; set; }

    /// <summary>位置图形 (stored as Device.Geometry)</summary>
    public string Geometry { get; set; }
}
