/*
 * Declares the data-access contract for devices on top of ABP's generic Guid-keyed repository. It
 * adds filtered counts and lists, and lookups by device model. The count and list methods share
 * one filter set: a text filter plus binding state, model, status, crucial flag and organization
 * units, each of the latter defaulting to null. A caller gets a page from GetListAsync and the
 * matching total from GetCountAsync by passing both the same filter arguments.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备仓储</summary>
public interface IDeviceRepository : IRepository<Device, Guid>
{
    Task<long> GetCountAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Left at their defaults of 0 and int.MaxValue, skipCount and maxResultCount ask for every
    /// match.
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

    /// <summary>Every device that passes the filters, sorted by name.</summary>
    Task<List<Device>> GetListAllAsync(
        string? filter,
        bool? isBound = null,
        Guid? deviceModelId = null,
        string? status = null,
        bool? isCrucial = null,
        List<Guid>? organizationUnitIds = null,
        bool includeDetails = false,
        CancellationToken cancellationToken = default);

    /// <summary>Number of devices created from the device model.</summary>
    Task<int> GetCountByDeviceModelIdAsync(Guid deviceModelId, CancellationToken cancellationToken = default);

    /// <summary>The devices created from the device model.</summary>
    Task<List<Device>> GetListByDeviceModelIdAsync(Guid deviceModelId, CancellationToken cancellationToken = default);
}
