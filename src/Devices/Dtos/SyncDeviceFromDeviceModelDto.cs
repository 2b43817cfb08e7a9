namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>从设备型号同步设备</summary>
public class SyncDeviceFromDeviceModelDto
{
    public Guid DeviceModelId { get; set; }

    /// <summary>The devices to sync; empty: every device of the model.</summary>
    public List<Guid> DeviceIds { get; set; } = new();
}
