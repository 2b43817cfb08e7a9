/*
 * Same fields as creation input; the Id travels separately as UpdateAsync's id argument.
 */
namespace Jalrinix.EquipmentManagement.DataSources.Dtos;

/// <summary>修改数据源</summary>
public class DataSourceUpdateDto
{
    public string Name { get; set; }

    public Guid? DataProtocolTypeId { get; set; }

    public string Address { get; set; }

    public string Description { get; set; }
}
