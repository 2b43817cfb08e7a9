/*
 * Answers read-only queries about device early-warning rules and turns a rule's condition text
 * into one with current values filled in. Conditions hold tokens like {deviceId.fieldId} or
 * %deviceId.fieldId%, with optional brackets around each id, which the helper parses into device
 * and field ids. Each field is looked up as an extend property, and its stored value or, for
 * realtime fields, the latest reading of the device's data source tag replaces the token. Lookups
 * by id and by device go through the general rule store and the helper's output mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.ExtendProperties.Extensions;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Volo.Abp;

namespace Jalrinix.EquipmentManagement.EarlyWarnings
{
    /// <summary>
    /// 设备报警配置服务.
    /// </summary>
    [Authorize]
    public class DeviceEarlyWarningConfigureLookupAppService : EquipmentManagementAppService, IDeviceEarlyWarningConfigureLookupAppService
    {
        private readonly IDeviceManager _deviceManager;
        private readonly IEarlyWarningConfigureAppService _earlyWarningConfigureAppService;
        private readonly IExtendPropertyRepository _extendPropertyRepository;

        /// <summary>
        /// 初始化一个<see cref="DeviceEarlyWarningConfigureLookupAppService"/>类型的实例.
        /// </summary>
        /// <param name="deviceManager">设备管理器.</param>
        /// <param name="extendPropertyRepository">扩展字段仓储.</param>
        /// <param name="earlyWarningConfigureAppService">设备报警配置服务.</param>
        public DeviceEarlyWarningConfigureLookupAppService(
        IDeviceManager deviceManager,
        IExtendPropertyRepository extendPropertyRepository,
        IEarlyWarningConfigureAppService earlyWarningConfigureAppService)
        {
            _deviceManager = deviceManager;
            _earlyWarningConfigureAppService = earlyWarningConfigureAppService;
            _extendPropertyRepository = extendPropertyRepository;
        }

#pragma warning disable SA1202
        /// <inheritdoc/>
        public async Task<DeviceEarlyWarningConfigureDto> FindByIdAsync(Guid id)
        {
            // A missing rule yields null here instead of a mapped DTO.
            var configure = await _earlyWarningConfigureAppService.FindByIdAsync(id)
                .ConfigureAwait(false);
            if (configure == null)
            {
                return null;
            }

            return DeviceEarlyWarningConfigureHepler.CreateMapGetOutputDto(ObjectMapper, configure);
        }

        /// <inheritdoc/>
        public async Task<string> GetEarlyWarningConditionByIdWithValueAsync(Guid id)
        {
            // An unknown id gives an empty string, not an error.
            var earlyWarning = await FindByIdAsync(id).ConfigureAwait(false);
            if (earlyWarning == null)
            {
                return string.Empty;
            }

            return await GetEarlyWarningConditionWithValueAsync(earlyWarning.Condition)
                .ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<string> GetEarlyWarningConditionWithValueAsync(string originalCondition)
        {
            var condition = originalCondition;
            // Keys are the full token text, each distinct token once; if parsing throws midway,
            // the helper returns the tokens read so far and the remaining ones stay in the text
            // unchanged.
            var descriptors = DeviceEarlyWarningConfigureHepler.ParseCondition(originalCondition);
            foreach (var deviceField in descriptors)
            {
                // Fallback used when the field is not found, the reading is missing or the
                // realtime lookup throws.
                var value = "0";

                var extendProperty = await _extendPropertyRepository.FindAsync(deviceField.Value.FieldId)
                    .ConfigureAwait(false);
                if (extendProperty != null)
                {
                    // Non-realtime fields use the value stored on the property, converted by its
                    // data type into expression text.
                    if (!extendProperty.IsRealtimeProperty())
                    {
                        value = extendProperty.Value.GetJavascriptExpressionValue(extendProperty.DataType);
                    }
                    else
                    {
                        try
                        {
                            // Resolved lazily here, inside the try, so a missing registration is
                            // logged and the token falls back to "0" like any other failure.
                            var realtimeAppService = LazyServiceProvider.LazyGetRequiredService<DataOpening.Realtimes.IRealtimeAppService>();
                            // Asks for the latest reading of the single tag that the device
                            // manager maps from this device id and the field's name.
                            var lastMeteData = await realtimeAppService
                                .GetLastestAsync(new DataOpening.Realtimes.Dtos.GetLastestRequestDto
                                {
                                    TagIds = new List<string>
                                    {
                                        await _deviceManager.GetDataSourceTagAsync(deviceField.Value.DeviceId, extendProperty.FieldName).ConfigureAwait(false),
                                    },
                                }).ConfigureAwait(false);
                            // When there is no reading, value stays "0".
                            value = lastMeteData.Items.FirstOrDefault()?.Value ?? value;
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                    }
                }

                // string.Replace swaps every occurrence, so a token repeated in the condition is
                // fetched once; for example "{D.F} > 10", with D and F Guids and a latest reading
                // of 37.5, becomes "37.5 > 10".
                condition = condition.Replace(deviceField.Key, value);
            }

            return condition;
        }

        /// <inheritdoc/>
        public async Task<List<DeviceEarlyWarningConfigureDto>> GetListByDeviceAsync(
            Guid deviceId,
            Guid? extendPropertyId = null)
        {
            // With extendPropertyId null the key holds only deviceId, matching what CreateAsync
            // stores for a device-level rule.
            var entityId = DeviceEarlyWarningConfigureHepler.CreateEntityId(deviceId, extendPropertyId);
            var entityIdString = DeviceEarlyWarningConfigureHepler.CreateEntityIdString(entityId);
            // A single unsorted page from offset 0 capped at 999 items, so rules beyond the first
            // 999 are not returned.
            var result = await _earlyWarningConfigureAppService.GetListAsync(
                    new GetEarlyWarningConfigureRequestDto
                    {
                        EntityTypeName = Device.EntityTypeName,
                        EntityId = entityIdString,
                        MaxResultCount = 999,
                        SkipCount = 0,
                        Sorting = null,
                    })
                .ConfigureAwait(false);
            return DeviceEarlyWarningConfigureHepler.CreateMapGetOutputDtos(ObjectMapper, result.Items.ToList());
        }
#pragma warning restore SA1202
    }
}
