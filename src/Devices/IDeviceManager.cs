using Jalrinix.RealtimeStorage;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备领域服务</summary>
public interface IDeviceManager
{
    /// <summary>A new device of the current tenant (not stored yet).</summary>
    Task<Device> CreateAsync(string name);

    /// <summary>Name of the data-source tag a device gateway writes script execution results to.</summary>
    Task<string> GetExecuteResultTag();

    Task<RealtimeTagAccess[]> GetRealtimeTagAccessPoint(Guid deviceId);

    Task<string> GetDataSourceTagAsync(Guid deviceId, string fieldName);
}
