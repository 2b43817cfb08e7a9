using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.PositionManagement.DataControl;
using Jalrinix.PositionManagement.DataControl.Abstractions;
using Jalrinix.Utility;
using System;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// 设备应用服务
    /// </summary>
    public partial class DeviceAppService : CrudAppService<Device, DeviceDto, Guid, GetDevcieRequestDto, DeviceCreateDto, DeviceUpdateDto>, IDeviceAppService
    {
        /// <summary>
        /// 重写应用层服务基类自动映射功能 源 => 目标
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<DeviceDto> UpdateAsync(Guid id, DeviceUpdateDto input)
        {
            // Only delegates to the base CRUD update, so mapping from DeviceUpdateDto to Device
            // follows the AutoMapper profile; this override is the place to add device-specific
            // update logic.
            return await base.UpdateAsync(id, input).ConfigureAwait(false);
        }
    }
}
