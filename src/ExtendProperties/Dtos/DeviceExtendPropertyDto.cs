/*
 * Output form of one device property, keyed by Guid. Beyond the mapped members, ParentId and
 * PropertyType are filled from its ExtraProperties by DeviceExtendPropertyExtensions.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>设备扩展属性</summary>
public class DeviceExtendPropertyDto : ExtensibleEntityDto<Guid>
{
    /// <summary>
    /// EntityId is text, while the property's own Id is a Guid.
    /// </summary>
    public string EntityId { get; set; }

    public string FieldName { get; set; }

    public string DisplayName { get; set; }

    public string DataType { get; set; }

    public int Sort { get; set; }

    public string Value { get; set; }

    public string Description { get; set; }

    public bool Editabled { get; set; }

    public bool Required { get; set; }

    public Guid? ListId { get; set; }

    public string DataTypeId { get; set; }

    public string Unit { get; set; }

    public decimal? MaxLimit { get; set; }

    public decimal? MinLimit { get; set; }

    /// <summary>Read from the extra properties after mapping (SetPropertyType).</summary>
    public ExtendPropertyType PropertyType { get; set; }

    /// <summary>
    /// Stays null unless the ParentDeviceModelId extra property holds a non-blank value.
    /// </summary>
    public Guid? ParentId { get; set; }

    /// <summary>是否已配置预警</summary>
    public bool IsConfiguredEarlyWarning { get; set; }
}
