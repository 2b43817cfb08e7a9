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

        /// <summary>
        /// Properties of the owner kind <paramref name="rangeType"/> whose EntityId is in <paramref name="entityIds"/>,
        /// only realtime ones when <paramref name="onlyRealtime"/>, ordered by id; with <paramref name="filterMinId"/> only ids after it.
        /// </summary>
        Task<List<ExtendProperty>> GetExtendPropertysWithBool(ExtendPropertyType rangeType, List<string> entityIds,
            bool onlyRealtime, Guid? filterMinId = null);

        /// <summary>
        /// Query over the realtime properties of the owner kind <paramref name="rangeType"/>; with <paramref name="fieldName"/> only that field.
        /// </summary>
        Task<IQueryable<ExtendProperty>> GetExtendPropertyQueryables(ExtendPropertyType rangeType, string fieldName);
    }
}
