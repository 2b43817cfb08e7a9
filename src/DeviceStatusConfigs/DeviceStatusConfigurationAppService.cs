/*
 * Provides create, read, list, update and delete operations for device status configurations, each
 * of which is bound to one running-status base data record through DeviceStatuId. Create and
 * Update first check that no other configuration uses the same DeviceStatuId. They then load that
 * base data through IBaseDataAppService, copy its Name into the entity, save it through the
 * repository and map the result to a DTO with ObjectMapper. Get reports a missing id as a
 * UserFriendlyException. Delete and GetList pass straight through to the repository.
 */
using Jalrinix.Basals.BaseDatas;
using Jalrinix.Basals.BaseDatas.Dtos;
using Jalrinix.EquipmentManagement.DeviceStatusConfigs.dtos;
using Jalrinix.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;

namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs
{
    /// <summary>
    /// 设备状态应用服务
    /// </summary>
    public class DeviceStatusConfigurationAppService : ApplicationService, IDeviceStatusConfigurationAppService
    {
        private readonly IDeviceStatusConfigurationRepository _deviceStatusConfigurationRepository;
        private readonly IBaseDataAppService _baseDataAppService;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="baseDataAppService"></param>
        /// <param name="deviceStatusConfigurationRepository"></param>
        public DeviceStatusConfigurationAppService(IBaseDataAppService baseDataAppService, IDeviceStatusConfigurationRepository deviceStatusConfigurationRepository)
        {
            _baseDataAppService = baseDataAppService;
            _deviceStatusConfigurationRepository = deviceStatusConfigurationRepository;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<DeviceStatusConfigurationDto> CreateAsync(CreateUpdateDeviceStatusConfigurationDto input)
        {
           // A second configuration for the same DeviceStatuId is rejected. This check runs before
           // the base data lookup, so a duplicate is reported even if the status record no longer
           // exists.
           if(await _deviceStatusConfigurationRepository.FindAsync(x => x.DeviceStatuId == input.DeviceStatuId)!=null)
            {
                throw new UserFriendlyException("该状态对应配置已存在,请勿重复创建");
            }
            // The base data Name is copied onto the entity as stored text. In this service, only a
            // later Update refreshes that copy.
            var baseData = await _baseDataAppService.FindAsync(input.DeviceStatuId).ConfigureAwait(false);
            if (baseData == null)
            {
                throw new UserFriendlyException("未找到该运行状态数据");
            }
            // GuidGenerator comes from the ApplicationService base class and supplies the new
            // configuration's Id.
            var config = new DeviceStatusConfiguration(GuidGenerator.Create(), input.Expressions, input.Value, input.DeviceStatuId, baseData.Name);
            var result = await _deviceStatusConfigurationRepository.InsertAsync(config);
            return ObjectMapper.Map<DeviceStatusConfiguration, DeviceStatusConfigurationDto>(result);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task DeleteAsync(Guid id)
        {
            // The id goes straight to the repository, with no lookup first as in Get and Update.
            await _deviceStatusConfigurationRepository.DeleteAsync(id);
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<DeviceStatusConfigurationDto> GetAsync(Guid id)
        {
           // FindAsync gives null for an unknown id, and that null becomes the user-facing error
           // below.
           var config= await _deviceStatusConfigurationRepository.FindAsync(id).ConfigureAwait(false);
            if (config == null)
            {
                throw new UserFriendlyException("不存在该配置");
            }
            return ObjectMapper.Map<DeviceStatusConfiguration, DeviceStatusConfigurationDto>(config);
        }

        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<DeviceStatusConfigurationDto>> GetListAsync()
        {
            // Every stored configuration is returned, with no paging or filter.
            var result = await _deviceStatusConfigurationRepository.GetListAsync().ConfigureAwait(false);
            return ObjectMapper.Map<List<DeviceStatusConfiguration>, List<DeviceStatusConfigurationDto>>(result);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<DeviceStatusConfigurationDto> UpdateAsync(Guid id, CreateUpdateDeviceStatusConfigurationDto input)
        {
            // Excluding the configuration's own Id lets it keep its current status. For example,
            // if A has status S and A is updated to S again, the only match is A, which is
            // excluded, so the update proceeds. If B is updated to S, A matches and the update
            // throws. This check runs before the existence check, so an unknown id whose status
            // clashes with another configuration gets the duplicate message.
            if (await _deviceStatusConfigurationRepository.FindAsync(x => x.DeviceStatuId == input.DeviceStatuId && x.Id != id) != null)
            {
                throw new UserFriendlyException("该状态对应配置已存在,请勿重复创建");
            }
            var config = await _deviceStatusConfigurationRepository.FindAsync(id).ConfigureAwait(false);
            if (config == null)
            {
                throw new UserFriendlyException("不存在该配置");
            }
            // The base data is loaded again so that the stored Name follows the status chosen in
            // this update.
            var baseData = await _baseDataAppService.FindAsync(input.DeviceStatuId).ConfigureAwait(false);
            if (baseData == null)
            {
                throw new UserFriendlyException("未找到该运行状态");
            }
            // The loaded entity is changed in place, and UpdateAsync then saves it.
            config.Update(input.Expressions, input.Value, input.DeviceStatuId, baseData.Name);
            var result = await _deviceStatusConfigurationRepository.UpdateAsync(config);
            return ObjectMapper.Map<DeviceStatusConfiguration, DeviceStatusConfigurationDto>(result);
        }
    }
}
