/*
 * Carries a tenant id and the ids of the devices that should receive the device-status extended
 * property.
 */
using System;
using System.Collections.Generic;

namespace Jalrinix.EquipmentManagement.ExtendProperties.deviceStatus;

public class AddDeviceStatusExtendProperty
{
    /// <summary>
    /// 租户id
    /// </summary>
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 设备id
    /// </summary>
    public List<Guid> DeviceIds { get; set; }
}
