/*
 * Pairs a device with its asset; either side may be null.
 */
using Jalrinix.AssetManagement.Assets.Dtos;

namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>设备及其资产</summary>
public class DeviceWithAsset
{
    public DeviceDto? Device { get; set; }

    public AssetDto? Asset { get; set; }
}
