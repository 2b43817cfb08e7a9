using System.Linq.Expressions;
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
        var deviceIds = DeviceRepository.GetQueryable().Select(x => x.Id).ToHashSet();
        return base.ApplyDataFilters(entities).Where(x => deviceIds.Contains(x.DeviceId));
    }

    public override IQueryable<DeviceDataSourceTag> WithDetails()
    {
        return LoadDetails(GetQueryable());
    }

    public override IQueryable<DeviceDataSourceTag> WithDetails(params Expression<Func<DeviceDataSourceTag, object>>[] propertySelectors)
    {
        return LoadDetails(GetQueryable());
    }

    public override Task<IQueryable<DeviceDataSourceTag>> WithDetailsAsync()
    {
        return Task.FromResult(WithDetails());
    }

    public override Task<IQueryable<DeviceDataSourceTag>> WithDetailsAsync(params Expression<Func<DeviceDataSourceTag, object>>[] propertySelectors)
    {
        return Task.FromResult(WithDetails());
    }

    protected virtual IQueryable<DeviceDataSourceTag> LoadDetails(IQueryable<DeviceDataSourceTag> query)
    {
        var tags = query.ToList();
        var dataSourceTagIds = tags.Where(x => x.DataSourceTagId.HasValue).Select(x => x.DataSourceTagId!.Value).ToHashSet();
        var dataSourceTags = dataSourceTagIds.Count == 0
            ? new Dictionary<Guid, DataSourceTag>()
            : DataSourceTagRepository.GetQueryable().Where(x => dataSourceTagIds.Contains(x.Id)).ToDictionary(x => x.Id);

        foreach (var tag in tags.Where(x => x.DataSourceTagId.HasValue))
        {
            tag.LoadDataSourceTag(dataSourceTags.GetValueOrDefault(tag.DataSourceTagId!.Value));
        }

        return tags.AsQueryable();
    }
}
