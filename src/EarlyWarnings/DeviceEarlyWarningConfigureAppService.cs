/*
 * Manages early-warning rules for devices and device fields by passing them to the general
 * early-warning configuration service, which stores each rule under an entity type name plus a
 * string entity id. Every method here that needs that id builds it through
 * DeviceEarlyWarningConfigureHepler as JSON holding deviceId and, when given, extendPropertyId, so
 * create and list produce the key the same way. Results are returned through the helper's mapping,
 * which reads extendPropertyId back out of the stored id. Create checks the rule name under that
 * key before storing, while update and delete work on the rule's Guid alone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.EarlyWarnings
{
    /// <summary>
    /// 设备报警配置管理服务.
    /// </summary>
    [Authorize]
    public class DeviceEarlyWarningConfigureAppService : EquipmentManagementAppService, IDeviceEarlyWarningConfigureAppService
    {
        /// <summary>
        /// General rule store; every read and write in this class goes through it.
        /// </summary>
        private readonly IEarlyWarningConfigureAppService _earlyWarningConfigureAppService;
        private readonly IDeviceRepository _deviceRepository;

        /// <summary>
        /// 初始化一个 <see cref="DeviceEarlyWarningConfigureAppService"/> 类型的实例.
        /// </summary>
        /// <param name="deviceRepository">设备仓储.</param>
        /// <param name="earlyWarningConfigureAppService">设备报警配置管理服务.</param>
        public DeviceEarlyWarningConfigureAppService(
            IDeviceRepository deviceRepository,
            IEarlyWarningConfigureAppService earlyWarningConfigureAppService)
        {
            _earlyWarningConfigureAppService = earlyWarningConfigureAppService;
            _deviceRepository = deviceRepository;
        }

        /// <inheritdoc/>
        [Authorize("EquipmentManagement.EarlyWarningConfigure.Create")]
        public async Task<DeviceEarlyWarningConfigureDto> CreateAsync(DeviceEarlyWarningConfigureCreateDto input)
        {
            // Mapping fills the generic create DTO from the input; its entity fields are
            // overwritten further down.
            var createDto = ObjectMapper.Map<DeviceEarlyWarningConfigureCreateDto, EarlyWarningConfigureCreateDto>(input);

            var entityTypeName = Device.EntityTypeName;
            var entityIdObj = DeviceEarlyWarningConfigureHepler.CreateEntityId(input.DeviceId, input.ExtendPropertyId);
            // For a field rule the string is JSON like {"deviceId":"…","extendPropertyId":"…"}; a
            // device-level rule carries only the deviceId entry, so the two produce separate keys.
            var entityId = DeviceEarlyWarningConfigureHepler.CreateEntityIdString(entityIdObj);
            // Names must not repeat: a rule found under this type, key and name makes creation
            // fail with a localized error before anything is stored.
            var existing = await _earlyWarningConfigureAppService.FindAsync(entityTypeName, entityId, input.Name)
                .ConfigureAwait(false);
            if (existing != null)
            {
                throw new UserFriendlyException(L["TheNameCannotBeRepeated"]);
            }

            // Set after mapping so the rule is stored under the device type name and the key built
            // above, whatever the mapper produced.
            createDto.EntityId = entityId;
            createDto.EntityTypeName = entityTypeName;
            var created = await _earlyWarningConfigureAppService.CreateAsync(createDto)
                .ConfigureAwait(false);

            // Output mapping reads extendPropertyId back from the stored id; a rule with no field
            // comes back without one.
            return DeviceEarlyWarningConfigureHepler.CreateMapGetOutputDto(ObjectMapper, created);
        }

        /// <inheritdoc/>
        [Authorize("EquipmentManagement.EarlyWarningConfigure.Delete")]
        public async Task DeleteAsync(Guid id)
        {
            // Removal goes straight to the general store by rule id, with no device check made in
            // this method.
            await _earlyWarningConfigureAppService.DeleteAsync(id)
                .ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<PagedResultDto<DeviceEarlyWarningConfigureDto>> GetListAsync(
            GetDeviceEarlyWarningConfigureRequestDto input)
        {
            // Same key construction as CreateAsync, passed as the filter together with the
            // caller's paging and sorting.
            var entityId = DeviceEarlyWarningConfigureHepler.CreateEntityId(input.DeviceId, input.ExtendPropertyId);
            var entityIdString = DeviceEarlyWarningConfigureHepler.CreateEntityIdString(entityId);

            // 重新赋值
            var dto = new GetEarlyWarningConfigureRequestDto()
            {
                EntityTypeName = Device.EntityTypeName,
                EntityId = entityIdString,
                MaxResultCount = input.MaxResultCount,
                SkipCount = input.SkipCount,
                Sorting = input.Sorting,
            };

            // Each returned item passes through the same mapping.
            var result = await _earlyWarningConfigureAppService.GetListAsync(dto)
                .ConfigureAwait(false);
            return new PagedResultDto<DeviceEarlyWarningConfigureDto>(
                result.TotalCount,
                DeviceEarlyWarningConfigureHepler.CreateMapGetOutputDtos(ObjectMapper, result.Items.ToList()));
        }

        /// <inheritdoc/>
        [Authorize("EquipmentManagement.EarlyWarningConfigure.Edit")]
        public async Task<DeviceEarlyWarningConfigureDto> UpdateAsync(
            Guid id,
            DeviceEarlyWarningConfigureUpdateDto input)
        {
            // Unlike CreateAsync, no duplicate-name check runs before the update is passed on by
            // id.
            var updateDto = ObjectMapper.Map<DeviceEarlyWarningConfigureUpdateDto, EarlyWarningConfigureUpdateDto>(input);
            var updated = await _earlyWarningConfigureAppService.UpdateAsync(id, updateDto)
                .ConfigureAwait(false);

            return DeviceEarlyWarningConfigureHepler.CreateMapGetOutputDto(ObjectMapper, updated);
        }
    }
}
