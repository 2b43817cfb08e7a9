namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>Moves a property of a group to the place Sort.</summary>
public class SetExtendPropertySortInGroupDto
{
    public Guid GroupId { get; set; }

    public Guid ExtendPropertyId { get; set; }

    public int Sort { get; set; }
}
