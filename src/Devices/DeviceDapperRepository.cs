/*
 * Answers two device queries by reading whole repositories into memory and combining them with
 * LINQ to objects: the devices that own at least one realtime extend property, and the tag
 * bindings of one device.
 */
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.EquipmentManagement.Devices;

public class DeviceDapperRepository : IDeviceDapperRepository, ITransientDependency
{
    private readonly IDeviceRepository _deviceRepository;
    private readonly IDeviceDataSourceTagRepository _deviceDataSourceTagRepository;
    private readonly IExtendPropertyRepository _extendPropertyRepository;
    private readonly IExtendPropertyManager _extendPropertyManager;

    public DeviceDapperRepository(
        IDeviceRepository deviceRepository,
        IDeviceDataSourceTagRepository deviceDataSourceTagRepository,
        IExtendPropertyRepository extendPropertyRepository,
        IExtendPropertyManager extendPropertyManager)
    {
        _deviceRepository = deviceRepository;
        _deviceDataSourceTagRepository = deviceDataSourceTagRepository;
        _extendPropertyRepository = extendPropertyRepository;
        _extendPropertyManager = extendPropertyManager;
    }

    public virtual async Task<List<Device>> GetListWithRealtimePropertiesAsync()
    {
        // ToList comes before IsRealtimeProperty, so that check runs in memory; the set holds each
        // device entity id that has a realtime property, once.
        var realtimeEntityIds = (await _extendPropertyRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(x => x.EntityTypeName == Device.EntityTypeName)
            .ToList()
            .Where(x => x.IsRealtimeProperty())
            .Select(x => x.EntityId)
            .ToHashSet();

        // A device is kept when its entity id, built the same way DeviceExtendPropertyManager
        // builds it, is in the set; the Name order survives the filter.
        return (await _deviceRepository.GetQueryableAsync().ConfigureAwait(false))
            .OrderBy(x => x.Name)
            .ToList()
            .Where(x => realtimeEntityIds.Contains(_extendPropertyManager.ToEntityId(x.CreateExtendPropertyEntityId())))
            .ToList();
    }

    public virtual async Task<List<DeviceDataSourceTag>> GetDataSourceTagsAsync(Guid deviceId)
    {
        // Bindings of that device, oldest first; an empty list when it has none.
        return (await _deviceDataSourceTagRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(x => x.DeviceId == deviceId)
            .OrderBy(x => x.CreationTime)
            .ToList();
    }
}
