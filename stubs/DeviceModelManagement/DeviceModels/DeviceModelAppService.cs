// Stand-in for the DeviceModelManagement module's device-model service (the maker's module is not available here): serves data/device-models.json.
using System;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.DeviceModelManagement.DeviceModels
{
    public class DeviceModelAppService : ApplicationService, IDeviceModelAppService, ITransientDependency
    {
        public virtual Task<DeviceModelDto> GetAsync(Guid id)
        {
            var model = DeviceModelDataFile.Get(id);
            return Task.FromResult(new DeviceModelDto
            {
                Id = model.Id,
                Name = model.Name,
                Description = model.Description,
                Version = model.Version,
                Specification = model.Specification,
                SystemType = model.SystemType,
                SystemTypeName = model.SystemTypeName,
                DeviceGroupId = model.DeviceGroupId
            });
        }
    }
}
