// Stand-in for the DeviceModelManagement module's device-model service contract (the maker's module is not available here).
using System;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.DeviceModelManagement.DeviceModels
{
    public interface IDeviceModelAppService : IApplicationService
    {
        /// <summary>The device model; EntityNotFoundException when there is none with that id.</summary>
        Task<DeviceModelDto> GetAsync(Guid id);
    }
}
