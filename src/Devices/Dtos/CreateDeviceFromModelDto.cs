namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>从设备型号创建设备</summary>
public class CreateDeviceFromModelDto
{
    public Guid DeviceModelId { get; set; }

    /// <summary>Number of devices to create.</summary>
    public int Count { get; set; }
}
