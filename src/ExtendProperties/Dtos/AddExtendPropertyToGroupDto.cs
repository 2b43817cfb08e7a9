/*
 * One group id paired with a list of property ids that starts empty.
 */
namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

public class AddExtendPropertyToGroupDto
{
    public Guid GroupId { get; set; }

    public List<Guid> Properties { get; set; } = new();
}
