// Stand-in for the ExtendPropertyManagement module's application service contract (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public interface IExtendPropertyAppService : IApplicationService
    {
        Task<ExtendPropertyDto> GetAsync(Guid id);

        Task<ExtendPropertyDto> UpdateAsync(Guid id, CreateUpdateExtendPropertyDto input);

        Task DeleteAsync(Guid id);

        Task<List<ExtendProperty>> GetExtendPropertysWithBool(ExtendPropertyType rangeType, List<string> entityIds,
            bool onlyRealtime, Guid? filterMinId = null);

        Task<IQueryable<ExtendProperty>> GetExtendPropertyQueryables(ExtendPropertyType rangeType, string fieldName);
    }
}
