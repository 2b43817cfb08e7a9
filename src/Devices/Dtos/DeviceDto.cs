/*
 * Output shape of a device. The full-audited base supplies the Id and audit fields; this class
 * adds identity, status, group, model instance and version, system type, location and geometry as
 * text, asset links, sequence, managing organization unit and the Critical flag. Only Asset nests
 * an object; every other link is an id.
 */
using Jalrinix.AssetManagement.Assets.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>设备</summary>
public class DeviceDto : FullAuditedEntityDto<Guid>
{
    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Code { get; set; }

    public string Description { get; set; }

    public string Status { get; set; }

    public Guid? DeviceGroupId { get; set; }

    public Guid? DeviceStatuId { get; set; }

    public Guid? FromModelInstanceId { get; set; }

    public string FromModelInstanceVersion { get; set; }

    public string Specification { get; set; }

    public string SystemType { get; set; }

    public string SystemTypeName { get; set; }

    public string Location { get; set; }

    public string Geometry { get; set; }

    public Guid? AssetId { get; set; }

    public Guid? AssetBaseId { get; set; }

    public Guid? AssetHierarchyNodeId { get; set; }

    public int? Sequence { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }

    /// <summary>
    /// A plain bool, false unless set.
    /// </summary>
    public bool Critical { get; set; }

    /// <summary>The linked asset, filled by the list queries; null when the device has none.</summary>
    public AssetDto? Asset { get; set; }
}
