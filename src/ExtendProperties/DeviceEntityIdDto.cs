/*
 * Carries the device Guid parsed from an extend-property entity id.
 */
using System;

namespace Jalrinix.EquipmentManagement.ExtendProperties;

public class DeviceEntityIdDto
{
    public Guid Id { get; set; }
}
