/*
 * Carries an optional tenant id and a device id list that starts empty, not null.
 */
namespace Jalrinix.EquipmentManagement.Devices.deviceStatus;

public class AddDeviceStatusEvent
{
    /// <summary>租户id</summary>
    public Guid? TenantId { get; set; }

    /// <summary>设备id</summary>
    public List<Guid> DeviceIds { get; set; } = new();
}
