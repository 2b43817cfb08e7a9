/*
 * In-memory store of device tag bindings that hides bindings of devices no longer stored and
 * attaches each binding's data-source tag on read; the device and data-source tag repositories are
 * resolved lazily on first use.
 */
using Jalrinix.EquipmentManagement.DataSources;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.InMemory;

namespace Jalrinix.EquipmentManagement.Devices;

public class DeviceDataSourceTagRepository : InMemoryRepository<DeviceDataSourceTag, Guid>, IDeviceDataSourceTagRepository, ITransientDependency
{
    protected IDeviceRepository DeviceRepository => LazyServiceProvider.LazyGetRequiredService<IDeviceRepository>();

    protected IDataSourceTagRepository DataSourceTagRepository => LazyServiceProvider.LazyGetRequiredService<IDataSourceTagRepository>();

    public DeviceDataSourceTagRepository(IAbpLazyServiceProvider lazyServiceProvider)
        : base(lazyServiceProvider)
    {
    }

    protected override IEnumerable<DeviceDataSourceTag> ApplyDataFilters(IEnumerable<DeviceDataSourceTag> entities)
    {
        // Device ids are re-read on every call, so removing a device hides its bindings without
        // deleting them.
        var deviceIds = DeviceRepository.GetQueryable().Select(x => x.Id).ToHashSet();
        return base.ApplyDataFilters(entities).Where(x => deviceIds.Contains(x.DeviceId));
    }

    /// <summary>Every read comes with the data-source tag of each binding loaded.</summary>
    public override IQueryable<DeviceDataSourceTag> GetQueryable()
    {
        // Materialized first, so the result queries a list; a DataSourceTagId with no stored tag
        // leaves DataSourceTag null while the id stays.
        var tags = base.GetQueryable().ToList();
        var dataSourceTags = DataSourceTagRepository.GetQueryable().ToDictionary(x => x.Id);
        foreach (var tag in tags.Where(x => x.DataSourceTagId.HasValue))
        {
            tag.LoadDataSourceTag(dataSourceTags.GetValueOrDefault(tag.DataSourceTagId!.Value));
        }

        return tags.AsQueryable();
    }
}
