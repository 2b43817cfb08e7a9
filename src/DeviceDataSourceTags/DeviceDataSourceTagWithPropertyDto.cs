using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;

namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

/// <summary>A device data-source tag (or a device property) with its extend properties.</summary>
public class DeviceDataSourceTagWithPropertyDto
{
    public Guid Id { get; set; }

    public DataSourceTagListDto? DataSourceTag { get; set; }

    public ExtendPropertyDto? ExtendProperty { get; set; }

    public string? PropertyTemplateName { get; set; }

    public List<ExtendPropertyTagDto> ExtendPropertyTags { get; set; } = new();

    public Guid DeviceId { get; set; }

    public DeviceDto? Device { get; set; }

    /// <summary>Field name of the device property.</summary>
    public string? FiledName { get; set; }

    /// <summary>The device's tags bound to the property.</summary>
    public List<DeviceDataSourceTag> DeviceDataSourceTags { get; set; } = new();

    /// <summary>The device's realtime properties with that field name.</summary>
    public List<DeviceExtendPropertyWithDatasourceTagDto> DataSourceTagWithProperty { get; set; } = new();
}
