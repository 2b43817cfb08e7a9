using System;
using System.Collections.Generic;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>
/// The group's properties become exactly these, in this order after the ones it already had.
/// </summary>
public class AddExtendPropertyToGroupDto
{
    public Guid GroupId { get; set; }

    public List<Guid> Properties { get; set; } = new();
}
