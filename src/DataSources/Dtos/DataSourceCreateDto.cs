/*
 * Caller input for a new data source; it carries no Id, tenant or audit fields.
 */
namespace Jalrinix.EquipmentManagement.DataSources.Dtos;

/// <summary>创建数据源</summary>
public class DataSourceCreateDto
{
    public string Name { get; set; }

    public Guid? DataProtocolTypeId { get; set; }

    public string Address { get; set; }

    public string Description { get; set; }
}
