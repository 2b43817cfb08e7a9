using Jalrinix.DeviceModelManagement.ExtendProperties;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>Devices that have properties (or groups) of a property type, paged.</summary>
public class GetDevicePropertiesGroupRequestDto : PagedAndSortedResultRequestDto
{
    public ExtendPropertyType? propertyType { get; set; }

    /// <summary>管理组织机构</summary>
    public Guid? OrgId { get; set; }

    public string Filter { get; set; }
}
