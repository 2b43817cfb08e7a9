namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>Bulk reads over devices, their properties and tags.</summary>
public interface IDeviceDapperRepository
{
    /// <summary>The devices that have at least one realtime (History) property, by name.</summary>
    Task<List<Device>> GetListWithRealtimePropertiesAsync();

    /// <summary>The data-source tags bound to the device's properties.</summary>
    Task<List<DeviceDataSourceTag>> GetDataSourceTagsAsync(Guid deviceId);
}
