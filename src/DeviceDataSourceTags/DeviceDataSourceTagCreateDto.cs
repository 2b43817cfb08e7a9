/*
 * Input for binding one data-source tag to a device; omitting ExtendPropertys in JSON leaves an
 * empty list rather than null.
 */
namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

/// <summary>设备添加数据源标签</summary>
public class DeviceDataSourceTagCreateDto
{
    public Guid DataSourceTagId { get; set; }

    public List<DeviceDataSourceTagExtendPropertyDto> ExtendPropertys { get; set; } = new();
}
