using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>Reads a device's extend properties and property groups.</summary>
public interface IDeviceExtendPropertyManager
{
    /// <summary>The device's extend properties, by sort.</summary>
    Task<List<ExtendProperty>> GetExtendPropertiesAsync(Device device);

    Task<List<ExtendPropertyTemplate>> GetExtendPropertiesGroupAsync(Device device, ExtendPropertyType? propertyType = null);
}
