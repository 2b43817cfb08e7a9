/*
 * Input for re-pointing a device tag binding; omitting ExtendPropertys in JSON leaves an empty
 * list rather than null.
 */
namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

/// <summary>修改设备数据源标签</summary>
public class DeviceDataSourceTagUpdateDto
{
    public Guid DataSourceTagId { get; set; }

    public List<DeviceDataSourceTagExtendPropertyDto> ExtendPropertys { get; set; } = new();
}
