using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>分页获取设备; a null condition does not filter.</summary>
public class GetDevcieRequestDto : PagedAndSortedResultRequestDto
{
    /// <summary>Part of the name, code or description.</summary>
    public string? Filter { get; set; }

    /// <summary>Linked to an asset or not.</summary>
    public bool? IsBound { get; set; }

    /// <summary>The device model the devices were created from.</summary>
    public Guid? DeviceModelId { get; set; }

    public string? Status { get; set; }

    /// <summary>Critical devices or not.</summary>
    public bool? IsCrucial { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }

    /// <summary>With true, the children of ManageOrganizationUnitId are included.</summary>
    public bool? IncludeOrganizationUnitChildrenIds { get; set; }
}
