namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>获取所有设备 (of the current tenant); a null condition does not filter.</summary>
public class GetListAllDevcieRequestDto
{
    public string? Filter { get; set; }

    public bool? IsBound { get; set; }

    public Guid? DeviceModelId { get; set; }

    public string? Status { get; set; }

    public bool? IsCrucial { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }

    public bool IncludeOrganizationUnitChildrenIds { get; set; }
}
