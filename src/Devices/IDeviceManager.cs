using System;
using System.Threading.Tasks;
using Jalrinix.RealtimeStorage;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// 设备领域服务
/// </summary>
public interface IDeviceManager
{
    /// <summary>
    /// A new device of the current tenant (not stored yet).
    /// </summary>
    Task<Device> CreateAsync(string name);

    /// <summary>
    /// Name of the data-source tag a device gateway writes script execution results to.
    /// </summary>
    Task<string> GetExecuteResultTag();

    /// <summary>
    /// One entry per data-source tag bound to the device: the property, the tag id and its data group.
    /// </summary>
    Task<RealtimeTagAccess[]> GetRealtimeTagAccessPoint(Guid deviceId);

    /// <summary>
    /// Tag id of the data-source tag bound to the device's property with that field name; null when none.
    /// </summary>
    Task<string> GetDataSourceTagAsync(Guid deviceId, string fieldName);
}
