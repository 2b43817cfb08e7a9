using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;

/// <summary>The rules of one device (no ExtendPropertyId) or of one device field.</summary>
public class GetDeviceEarlyWarningConfigureRequestDto : PagedAndSortedResultRequestDto
{
    public Guid DeviceId { get; set; }

    public Guid? ExtendPropertyId { get; set; }
}
