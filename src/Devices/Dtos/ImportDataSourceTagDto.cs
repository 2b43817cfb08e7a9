namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>导入数据源点位: binds tag TagId to property FiledId of the device named by id or code.</summary>
public class ImportDataSourceTagDto
{
    public Guid? DeviceId { get; set; }

    public string? DeviceCode { get; set; }

    public Guid FiledId { get; set; }

    public string DataGroup { get; set; }

    public string TagId { get; set; }

    public string BindTagName { get; set; }
}
