/*
 * Key constants for the equipment position-business group; DeviceList evaluates to
 * "EquipmentManagement.DeviceList".
 */
namespace Jalrinix.EquipmentManagement.Positions;

public class EquipmentPositionBusinesses
{
    public const string Group = "EquipmentManagement";

    /// <summary>
    /// 设备列表
    /// </summary>
    public const string DeviceList = $"{Group}.DeviceList";
}
