namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>An asset to import as a device of a device model.</summary>
public class DeviceAndDeviceModelDto
{
    public Guid AssetId { get; set; }

    public Guid DeviceModelId { get; set; }
}
