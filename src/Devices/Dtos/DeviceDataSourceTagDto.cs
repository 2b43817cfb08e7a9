/*
 * Flat view of one device tag binding, adding the device code beside the device id, with the bound
 * property id, data group, tag and bound tag name.
 */
namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>设备数据源点位</summary>
public class DeviceDataSourceTagDto
{
    public Guid DeviceId { get; set; }

    public string DeviceCode { get; set; }

    public Guid FiledId { get; set; }

    public string DataGroup { get; set; }

    public string TagId { get; set; }

    public string BindTagName { get; set; }
}
