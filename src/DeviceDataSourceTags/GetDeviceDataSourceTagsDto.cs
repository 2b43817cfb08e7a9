using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

/// <summary>分页获取设备数据源点位; a null or empty condition does not filter.</summary>
public class GetDeviceDataSourceTagsDto : PagedResultRequestDto
{
    public Guid DeviceId { get; set; }

    /// <summary>Only properties whose id is greater than this one.</summary>
    public Guid? MinId { get; set; }

    /// <summary>Tags created at or after this time.</summary>
    public DateTime? CreationTimeBegin { get; set; }

    /// <summary>Tags created at or before this time.</summary>
    public DateTime? CreationTimeEnd { get; set; }

    /// <summary>A tag name, matched exactly.</summary>
    public string? Name { get; set; }

    public Guid? RelatedTaxonId { get; set; }

    /// <summary>Part of the data-source tag name.</summary>
    public string? Filter { get; set; }

    public Guid? DataSourceId { get; set; }

    public Guid? DataProtocolTypeId { get; set; }

    public List<Guid?> ExtendPropertyModelIds { get; set; } = new();
}
