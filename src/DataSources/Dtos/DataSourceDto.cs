/*
 * Output shape of a data source; the full-audited base contributes the Id and the creation,
 * modification and deletion audit fields.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.DataSources.Dtos;

/// <summary>数据源</summary>
public class DataSourceDto : FullAuditedEntityDto<Guid>
{
    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public Guid? DataProtocolTypeId { get; set; }

    public string Address { get; set; }

    public string Description { get; set; }
}
