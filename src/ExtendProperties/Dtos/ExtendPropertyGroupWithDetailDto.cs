/*
 * Flattens a device property into one download row that also names its group. FromProperty copies
 * the shared members, and SetGroup fills GroupName and returns the same instance. A row is
 * therefore built as FromProperty(p).SetGroup(name).
 */
namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>One row of the property list download: a property with the name of its group.</summary>
public class ExtendPropertyGroupWithDetailDto
{
    public Guid Id { get; set; }

    public string GroupName { get; set; }

    public string DisplayName { get; set; }

    public string FieldName { get; set; }

    public string Value { get; set; }

    /// <summary>The property type's name.</summary>
    public string PropertyType { get; set; }

    public string DataType { get; set; }

    public bool Editabled { get; set; }

    public bool Required { get; set; }

    public string Description { get; set; }

    public string DataTypeId { get; set; }

    public int Sort { get; set; }

    public static ExtendPropertyGroupWithDetailDto FromProperty(DeviceExtendPropertyDto property)
    {
        // GroupName stays null until SetGroup is called, and Unit, ListId and the limits are not
        // copied.
        return new ExtendPropertyGroupWithDetailDto
        {
            Id = property.Id,
            DisplayName = property.DisplayName,
            FieldName = property.FieldName,
            Value = property.Value,
            PropertyType = property.PropertyType.ToString(),
            DataType = property.DataType,
            Editabled = property.Editabled,
            Required = property.Required,
            Description = property.Description,
            DataTypeId = property.DataTypeId,
            Sort = property.Sort
        };
    }

    public ExtendPropertyGroupWithDetailDto SetGroup(string groupName)
    {
        // Overwrites any earlier group name, and null is accepted.
        GroupName = groupName;
        return this;
    }
}
