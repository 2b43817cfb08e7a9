namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备编码生成器</summary>
public interface IDeviceCodeGenerator
{
    /// <summary>The next device code.</summary>
    Task<string> CreateAsync();
}
