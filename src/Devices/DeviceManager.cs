/*
 * Domain service that creates devices for the current tenant and answers which realtime tags feed
 * a device's extend properties. The tag queries load the device, then its properties through
 * IDeviceExtendPropertyManager, and pair each binding's FiledId with a property Id. GuidGenerator
 * and CurrentTenant are settable properties, not constructor arguments, and CreateAsync needs both
 * to be set.
 */
using Jalrinix.RealtimeStorage;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备领域服务</summary>
public class DeviceManager : IDeviceManager, ITransientDependency
{
    /// <summary>The data-source tag a device gateway writes script execution results to.</summary>
    public const string ExecuteResultTagName = "ExecuteResult";

    private readonly IDeviceRepository _deviceRepository;
    private readonly IDeviceExtendPropertyManager _deviceExtendPropertyManager;

    public IGuidGenerator GuidGenerator { get; set; }

    public ICurrentTenant CurrentTenant { get; set; }

    public DeviceManager(IDeviceRepository deviceRepository, IDeviceExtendPropertyManager deviceExtendPropertyManager)
    {
        _deviceRepository = deviceRepository;
        _deviceExtendPropertyManager = deviceExtendPropertyManager;
    }

    public virtual Task<Device> CreateAsync(string name)
    {
        // Only builds the device; nothing is saved here, so the caller must insert it.
        return Task.FromResult(new Device(GuidGenerator.Create(), name, CurrentTenant.Id));
    }

    public virtual Task<string> GetExecuteResultTag()
    {
        return Task.FromResult(ExecuteResultTagName);
    }

    public virtual async Task<RealtimeTagAccess[]> GetRealtimeTagAccessPoint(Guid deviceId)
    {
        // GetAsync throws EntityNotFoundException for an unknown id, which ApiDispatcher answers
        // with 404.
        var device = await _deviceRepository.GetAsync(deviceId).ConfigureAwait(false);
        var properties = await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device).ConfigureAwait(false);

        // One entry per binding, oldest first; FieldName is null when no property has the
        // binding's FiledId.
        return device.DataSourceTags
            .OrderBy(x => x.CreationTime)
            .Select(tag => new RealtimeTagAccess
            {
                PropertyId = tag.FiledId,
                FieldName = properties.FirstOrDefault(p => p.Id == tag.FiledId)?.FieldName,
                TagId = tag.TagId,
                DataGroup = tag.DataGroup
            })
            .ToArray();
    }

    public virtual async Task<string> GetDataSourceTagAsync(Guid deviceId, string fieldName)
    {
        var device = await _deviceRepository.GetAsync(deviceId).ConfigureAwait(false);
        var properties = await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device).ConfigureAwait(false);
        var property = properties.FirstOrDefault(x => x.FieldName == fieldName);
        if (property == null)
        {
            return null;
        }

        // Null when no property has exactly that field name or no binding points at it; the first
        // binding wins.
        return device.DataSourceTags.FirstOrDefault(x => x.FiledId == property.Id)?.TagId;
    }
}
