using System;
using System.Collections.Generic;

namespace Jalrinix.EquipmentManagement.Devices.deviceStatus;

/// <summary>
/// Published when devices need the built-in running-status property (new devices, or an init request).
/// </summary>
public class AddDeviceStatusEvent
{
    /// <summary>
    /// 租户id
    /// </summary>
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 设备id
    /// </summary>
    public List<Guid> DeviceIds { get; set; } = new();
}
