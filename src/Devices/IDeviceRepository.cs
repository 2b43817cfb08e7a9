using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// 设备仓储
/// </summary>
public interface IDeviceRepository : IRepository<Device, Guid>
{
    /// <summary>
    /// Counts the devices that pass the filters (see <see cref="GetListAsync(string, bool?, Guid?, string, bool?, List{Guid}, string, int, int, bool, CancellationToken)"/>).
    /// </summary>
    Task<long> GetCountAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// A sorted page of the devices whose name, code or description contains <paramref name="filter"/>, that are
    /// (not) bound to an asset, were created from model <paramref name="deviceModelId"/>, have status
    /// <paramref name="status"/>, are (not) critical and are managed by one of <paramref name="organizationUnitIds"/>
    /// (null or empty: any unit). A null filter value does not filter.
    /// </summary>
    Task<List<Device>> GetListAsync(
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
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Every device that passes the filters, sorted by name.
    /// </summary>
    Task<List<Device>> GetListAllAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        bool includeDetails = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Number of devices created from the device model.
    /// </summary>
    Task<int> GetCountByDeviceModelIdAsync(Guid deviceModelId, CancellationToken cancellationToken = default);

    /// <summary>
    /// The devices created from the device model.
    /// </summary>
    Task<List<Device>> GetListByDeviceModelIdAsync(Guid deviceModelId, CancellationToken cancellationToken = default);
}
