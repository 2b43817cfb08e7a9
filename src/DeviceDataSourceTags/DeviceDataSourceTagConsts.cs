/*
 * Holds the table name for device data-source tag rows as a compile-time constant.
 */
namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

public static class DeviceDataSourceTagConsts
{
    public const string FT_TABLE_NAME = "EquipmentManagementDeviceDataSourceTags";
}
