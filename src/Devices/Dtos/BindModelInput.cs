namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>设备绑定型号</summary>
public class BindModelInput
{
    public Guid ModelId { get; set; }

    /// <summary>The ids of the devices to bind.</summary>
    public List<Guid> AssetIds { get; set; } = new();
}
