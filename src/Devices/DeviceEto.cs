/*
 * Flat, serializable snapshot of a device for event messages: identity, status, grouping, model,
 * asset and organization-unit links as ids, with no nested objects.
 */
namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备 event payload</summary>
[Serializable]
public class DeviceEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Code { get; set; }

    public string Description { get; set; }

    public string Status { get; set; }

    public Guid? DeviceGroupId { get; set; }

    public Guid? DeviceStatuId { get; set; }

    public Guid? FromModelInstanceId { get; set; }

    public Guid? AssetId { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }

    public bool Critical { get; set; }
}
