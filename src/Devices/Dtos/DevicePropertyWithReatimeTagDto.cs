using Jalrinix.ExtendPropertyManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>A device property with the data-source tag bound to it.</summary>
public class DevicePropertyWithReatimeTagDto
{
    /// <summary>Extra-property key of the bound data group on a property.</summary>
    public const string DataSourceDataGroupKey = "DataSourceDataGroup";

    /// <summary>Extra-property key of the bound tag id on a property.</summary>
    public const string DataSourceTagIdKey = "DataSourceTagId";

    /// <summary>Extend property id.</summary>
    public Guid FiledId { get; set; }

    /// <summary>Extend property display name.</summary>
    public string FiledDisplay { get; set; }

    /// <summary>Extend property entity id ({"Id":"device id"}).</summary>
    public string EntityId { get; set; }

    public string DataGroup { get; set; }

    public string TagId { get; set; }

    public string TagDisplay { get; set; }

    public DeviceDto? Device { get; set; }

    public DevicePropertyWithReatimeTagDto()
    {
    }

    /// <summary>From a property whose tag binding is kept in its extra properties.</summary>
    public DevicePropertyWithReatimeTagDto(ExtendProperty property, DeviceDto? device)
    {
        FiledId = property.Id;
        FiledDisplay = property.DisplayName;
        EntityId = property.EntityId;
        DataGroup = property.GetProperty(DataSourceDataGroupKey)?.ToString();
        TagId = property.GetProperty(DataSourceTagIdKey)?.ToString();
        Device = device;
    }
}
