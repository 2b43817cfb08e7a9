namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>Takes a property out of a group (the property itself stays).</summary>
public class DeleteExtendPropertyFromGroupDto
{
    public Guid GroupId { get; set; }

    public Guid PropertyId { get; set; }
}
