/*
 * One device extend property as a flat row, with field and display names, data type, text value,
 * unit and sort order, plus the extensible base's extra properties.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

public class DeviceExtendPropertyWithDatasourceTagDto : ExtensibleEntityDto<Guid>
{
    public string EntityId { get; set; }

    public string FieldName { get; set; }

    public string DisplayName { get; set; }

    public string DataType { get; set; }

    public string Value { get; set; }

    public string Unit { get; set; }

    public int Sort { get; set; }
}
