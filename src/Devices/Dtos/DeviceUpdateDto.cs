namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>修改设备</summary>
public class DeviceUpdateDto
{
    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>位置; null keeps the device's Location and Geometry.</summary>
    public DevicePositionDto? Position { get; set; }

    public Guid? DeviceGroupId { get; set; }

    public Guid? DeviceStatuId { get; set; }

    public string Status { get; set; }

    public Guid? FromModelInstanceId { get; set; }

    public string Specification { get; set; }

    public string SystemType { get; set; }

    public string SystemTypeName { get; set; }

    public Guid? AssetBaseId { get; set; }

    public Guid? AssetHierarchyNodeId { get; set; }

    public int? Sequence { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }

    public bool Critical { get; set; }
}
