namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>获取设备某属性绑定的数据源点位 (device by id, else by code)</summary>
public class GetDataSourceTagDto
{
    public Guid? DeviceId { get; set; }

    public string? DeviceCode { get; set; }

    public Guid FiledId { get; set; }
}
