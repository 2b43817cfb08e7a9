// Stand-in for the DeviceModelManagement module's model-property service contract (the maker's module is not available here).
using System;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.ExtendProperties.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.DeviceModelManagement.ExtendProperties
{
    public interface IDeviceModelExtendPropertyAppService : IApplicationService
    {
        /// <summary>
        /// The property groups of a device model, ordered by name; EntityNotFoundException for an unknown model.
        /// </summary>
        Task<ListResultDto<DeviceModelExtendPropertyGroupDto>> GetDeviceModelExtendPropertyGroupsAsync(Guid deviceModelId);

        /// <summary>
        /// The properties of a device model, ordered by Sort; EntityNotFoundException for an unknown model.
        /// </summary>
        Task<ListResultDto<DeviceModelExtendPropertyDto>> GetDeviceModelPropertiesAsync(GetDeviceModelPropertiesRequestDto input);
    }
}
