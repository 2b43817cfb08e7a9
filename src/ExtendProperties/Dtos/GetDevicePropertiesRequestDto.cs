namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>The device is looked up by DeviceId, else by DeviceCode.</summary>
public class GetDevicePropertiesRequestDto
{
    public Guid? DeviceId { get; set; }

    public string DeviceCode { get; set; }
}
