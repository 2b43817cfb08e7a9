using System.Collections.Generic;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// Reads a device's extend properties and property groups.
/// </summary>
public interface IDeviceExtendPropertyManager
{
    /// <summary>
    /// The device's extend properties, by sort.
    /// </summary>
    Task<List<ExtendProperty>> GetExtendPropertiesAsync(Device device);

    /// <summary>
    /// The device's property groups, of one property type when <paramref name="propertyType"/> is given.
    /// </summary>
    Task<List<ExtendPropertyTemplate>> GetExtendPropertiesGroupAsync(Device device, ExtendPropertyType? propertyType = null);
}
