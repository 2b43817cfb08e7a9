/*
 * Input for creating or updating one device property: the owning device, field name and display
 * data, value, unit, limits, property type and data-source tag binding. As an ExtensibleObject it
 * also carries ExtraProperties beside these members.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Volo.Abp.ObjectExtending;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>创建或更新设备扩展属性</summary>
public class DeviceExtendPropertyCreateOrUpdateDto : ExtensibleObject
{
    public Guid DeviceId { get; set; }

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

    /// <summary>
    /// Both bounds are nullable, so either one may be absent.
    /// </summary>
    public decimal? MaxLimit { get; set; }

    public decimal? MinLimit { get; set; }

    public ExtendPropertyType PropertyType { get; set; }

    /// <summary>A History property given a tag id is bound to that data-source tag.</summary>
    public string DataSourceTagId { get; set; }

    public string DataSourceDataGroup { get; set; }

    public string DataSourceTagName { get; set; }
}
