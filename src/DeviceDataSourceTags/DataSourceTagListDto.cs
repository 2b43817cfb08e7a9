/*
 * List row for a data-source tag: its data source and optional protocol, an optional related
 * taxon, and the device and entity id it is attached to.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

/// <summary>数据源标签</summary>
public class DataSourceTagListDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public Guid DataSourceId { get; set; }

    public Guid? DataSourceProtocol { get; set; }

    public Guid? RelatedTaxonId { get; set; }

    public string EntityId { get; set; }

    public Guid DeviceId { get; set; }
}
