/*
 * In-memory device store with filtered, sorted and paged queries. Counting, paging and the full
 * list all pass through ApplyFilter, so a count and its pages agree for the same filter arguments.
 * System.Linq.Dynamic.Core provides the OrderBy that takes sorting as text such as "Name desc".
 */
using System.Linq.Dynamic.Core;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.InMemory;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备仓储, on the in-memory store.</summary>
public class DeviceRepository : InMemoryRepository<Device, Guid>, IDeviceRepository, ITransientDependency
{
    public DeviceRepository(IAbpLazyServiceProvider lazyServiceProvider)
        : base(lazyServiceProvider)
    {
    }

    public virtual async Task<long> GetCountAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filter, isBound, deviceModelId, status, isCrucial, organizationUnitIds);
        // Counts over the filtered rows, before any paging.
        return query.LongCount();
    }

    public virtual async Task<List<Device>> GetListAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        string? sorting = null,
        int skipCount = 0,
        int maxResultCount = int.MaxValue,
        bool includeDetails = false,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filter, isBound, deviceModelId, status, isCrucial, organizationUnitIds);
        // Without sorting, the newest CreationTime comes first; a sorting text naming an unknown
        // property throws when parsed. PageBy skips then takes, e.g. skip 20 and max 10 give rows
        // 21 to 30; the int.MaxValue default returns all the rest.
        return query
            .OrderBy(sorting.IsNullOrWhiteSpace() ? nameof(Device.CreationTime) + " desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToList();
    }

    public virtual async Task<List<Device>> GetListAllAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        bool includeDetails = false,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filter, isBound, deviceModelId, status, isCrucial, organizationUnitIds);
        // No paging; always ordered by Name.
        return query.OrderBy(x => x.Name).ToList();
    }

    public virtual async Task<int> GetCountByDeviceModelIdAsync(Guid deviceModelId, CancellationToken cancellationToken = default)
    {
        // Counts only devices whose FromModelInstanceId equals the given id; devices with none
        // never match.
        return (await GetQueryableAsync()).Count(x => x.FromModelInstanceId == deviceModelId);
    }

    public virtual async Task<List<Device>> GetListByDeviceModelIdAsync(Guid deviceModelId, CancellationToken cancellationToken = default)
    {
        return (await GetQueryableAsync())
            .Where(x => x.FromModelInstanceId == deviceModelId)
            .OrderBy(x => x.Name)
            .ToList();
    }

    protected virtual IQueryable<Device> ApplyFilter(
        IQueryable<Device> query,
        string? filter,
        bool? isBound,
        Guid? deviceModelId,
        string? status,
        bool? isCrucial,
        List<Guid>? organizationUnitIds)
    {
        // Each condition applies only when its argument is given. isBound false keeps devices
        // without AssetId, and filter applies only when it is not whitespace. An empty
        // organizationUnitIds list filters nothing, while a non-empty one also drops devices with
        // no ManageOrganizationUnitId. Status must match exactly.
        return query
            .WhereIf(!filter.IsNullOrWhiteSpace(), new DeviceFilterSpecification(filter).ToExpression())
            .WhereIf(isBound.HasValue, x => x.AssetId.HasValue == isBound!.Value)
            .WhereIf(deviceModelId.HasValue, x => x.FromModelInstanceId == deviceModelId)
            .WhereIf(!status.IsNullOrWhiteSpace(), x => x.Status == status)
            .WhereIf(isCrucial.HasValue, x => x.Critical == isCrucial!.Value)
            .WhereIf(organizationUnitIds != null && organizationUnitIds.Count > 0,
                x => x.ManageOrganizationUnitId.HasValue && organizationUnitIds!.Contains(x.ManageOrganizationUnitId.Value));
    }
}
