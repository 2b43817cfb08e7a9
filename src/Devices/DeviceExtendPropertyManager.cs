/*
 * Reads a device's extend properties and its property templates. Properties are found by the
 * entity id derived from the device, and templates by an EntityTypeName shaped
 * "{Device.EntityTypeName}|{device id}|{property type}", so both lookups depend on those key
 * formats.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.EquipmentManagement.Devices;

public class DeviceExtendPropertyManager : IDeviceExtendPropertyManager, ITransientDependency
{
    private readonly IExtendPropertyRepository _extendPropertyRepository;
    private readonly IExtendPropertyTemplateRepository _extendPropertyTemplateRepository;
    private readonly IExtendPropertyManager _extendPropertyManager;

    public DeviceExtendPropertyManager(
        IExtendPropertyRepository extendPropertyRepository,
        IExtendPropertyTemplateRepository extendPropertyTemplateRepository,
        IExtendPropertyManager extendPropertyManager)
    {
        _extendPropertyRepository = extendPropertyRepository;
        _extendPropertyTemplateRepository = extendPropertyTemplateRepository;
        _extendPropertyManager = extendPropertyManager;
    }

    public virtual async Task<List<ExtendProperty>> GetExtendPropertiesAsync(Device device)
    {
        var entityId = _extendPropertyManager.ToEntityId(device.CreateExtendPropertyEntityId());
        var properties = await _extendPropertyRepository
            .GetListAsync(x => x.EntityTypeName == Device.EntityTypeName && x.EntityId == entityId)
            .ConfigureAwait(false);
        // Ascending Sort order; an empty list when the device has no properties.
        return properties.OrderBy(x => x.Sort).ToList();
    }

    public virtual async Task<List<ExtendPropertyTemplate>> GetExtendPropertiesGroupAsync(Device device, ExtendPropertyType? propertyType = null)
    {
        // The trailing '|' keeps only names that have a segment after the device id.
        var prefix = $"{Device.EntityTypeName}|{device.Id}|";
        var groups = await _extendPropertyTemplateRepository
            .GetListAsync(x => x.EntityTypeName != null && x.EntityTypeName.StartsWith(prefix), true)
            .ConfigureAwait(false);

        // The prefix guarantees Split yields a third segment, empty when nothing follows; with
        // propertyType given, that segment must equal the enum name ignoring case, and matches
        // come oldest first.
        return groups
            .Where(x => propertyType == null
                        || string.Equals(x.EntityTypeName.Split('|')[2], propertyType.Value.ToString(), StringComparison.OrdinalIgnoreCase))
            .OrderBy(x => x.CreationTime)
            .ToList();
    }
}
