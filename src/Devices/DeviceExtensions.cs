/*
 * Links a Device to the DeviceModelDto it was built from by copying the model's Id, Version and
 * Specification onto it.
 */
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using System;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// 设备扩展方法
    /// </summary>
    public static class DeviceExtensions
    {
        /// <summary>
        /// 通过设备型号同步设备
        /// </summary>
        /// <param name="device"></param>
        /// <param name="deviceModel"></param>
        public static void SyncDeviceFromDeviceModel(this Device device, DeviceModelDto deviceModel)
        {
            // This link is what lets DeviceCountInModelCacheRefresher find the model whose count
            // it removes when the device is updated.
            device.FromModelInstanceId = deviceModel.Id;
            device.FromModelInstanceVersion = deviceModel.Version;
            device.Specification = deviceModel.Specification;
        }
    }
}
