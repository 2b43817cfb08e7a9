using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>分页获取设备属性及其数据源点位; a null or empty condition does not filter.</summary>
public class GetDataSourceTagsWithDeviceRequestDto : PagedResultRequestDto
{
    /// <summary>Device ids.</summary>
    public List<Guid>? Id { get; set; }

    /// <summary>Guid.Empty: any.</summary>
    public Guid AssetBaseId { get; set; }

    public List<Guid?>? AssetHierarchyNodeIds { get; set; }

    public string? FieldName { get; set; }

    /// <summary>Part of the device name, code or description.</summary>
    public string? Filter { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }

    public string? Status { get; set; }

    /// <summary>True: only properties without a tag; false: only properties with one.</summary>
    public bool? OnlyUnBindTag { get; set; }

    /// <summary>Part of the tag id.</summary>
    public string? TagId { get; set; }
}
