namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

/// <summary>An extend property of a device data-source tag, by template.</summary>
public class DeviceDataSourceTagExtendPropertyDto
{
    /// <summary>Null for a new property.</summary>
    public Guid? Id { get; set; }

    public string Name { get; set; }

    public string Value { get; set; }

    public Guid? ExtendPropertyTemplateId { get; set; }
}
