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
        Task<ListResultDto<DeviceModelExtendPropertyGroupDto>> GetDeviceModelExtendPropertyGroupsAsync(Guid deviceModelId);

        Task<ListResultDto<DeviceModelExtendPropertyDto>> GetDeviceModelPropertiesAsync(GetDeviceModelPropertiesRequestDto input);
    }
}
