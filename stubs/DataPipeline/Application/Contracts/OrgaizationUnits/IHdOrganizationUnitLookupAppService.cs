// Stand-in for the maker's DataPipeline organisation-unit service (not available here): the lookup service as this module calls it.
using System;
using System.Threading.Tasks;
using DataPipeline.OrgaizationUnits;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Caching;

namespace DataPipeline.Application.Contracts.OrgaizationUnits;

/// <summary>组织机构查询服务</summary>
public interface IHdOrganizationUnitLookupAppService
{
    Task<ListResultDto<OrganizationUnitWithDetailsDto>> GetListAsync(
        IDistributedCache<OrganizationUnitWithDetailsDtoCollectionCacheItem> cache,
        Guid? parentId,
        bool recursive);

    Task<ListResultDto<OrganizationUnitWithDetailsDto>> GetListAllAsync(Guid? id);
}
