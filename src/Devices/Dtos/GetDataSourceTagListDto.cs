namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>获取设备绑定的数据源点位 (device by id, else by code)</summary>
public class GetDataSourceTagListDto
{
    public Guid? DeviceId { get; set; }

    public string? DeviceCode { get; set; }
}
