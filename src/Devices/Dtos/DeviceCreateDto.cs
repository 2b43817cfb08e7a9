/*
 * Caller input for a new device: name and description, an optional position, group and status ids,
 * the source model instance, specification and system type, asset ids, a sequence and the managing
 * organization unit. It has no Id or Code, and every link is a nullable id that may be left out.
 */
namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>创建设备; the code comes from the code generator.</summary>
public class DeviceCreateDto
{
    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>位置; null leaves Location and Geometry empty.</summary>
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
}
