/*
 * Output form of a property group, whose device and property type live inside EntityTypeName
 * rather than in members of their own.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>设备扩展属性分组</summary>
public class DeviceExtendPropertyGroupDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>"{Device.EntityTypeName}|{deviceId}|{propertyType}".</summary>
    public string EntityTypeName { get; set; }

    /// <summary>
    /// Each entry is an ExtendPropertyGroupRelation, and the list starts empty, not null.
    /// </summary>
    public List<ExtendPropertyGroupRelation> Properties { get; set; } = new();

    /// <summary>Read from EntityTypeName after mapping (SetPropertyType).</summary>
    public ExtendPropertyType PropertyType { get; set; }
}
