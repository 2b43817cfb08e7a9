namespace Jalrinix.EquipmentManagement.DeviceDataSourceTags;

public static class DeviceDataSourceTagConsts
{
    /// <summary>
    /// Foreign table name under which extend properties and templates belong to device data-source tags.
    /// </summary>
    public const string FT_TABLE_NAME = "EquipmentManagementDeviceDataSourceTags";
}
