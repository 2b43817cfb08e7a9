/*
 * Request carrying only the id of the device to look up.
 */
namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

public class GetDeviceInfoWithExtendPropertyDto
{
    public Guid DeviceId { get; set; }
}
