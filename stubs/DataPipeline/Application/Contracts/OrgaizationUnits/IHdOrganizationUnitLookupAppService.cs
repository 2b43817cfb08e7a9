// Stand-in for the maker's DataPipeline organisation-unit service (not available here): the lookup service as this module calls it.
using System;
using System.Threading.Tasks;
using DataPipeline.OrgaizationUnits;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Caching;

namespace DataPipeline.Application.Contracts.OrgaizationUnits;

/// <summary>
/// 组织机构查询服务
/// </summary>
public interface IHdOrganizationUnitLookupAppService
{
    /// <summary>
    /// The children of <paramref name="parentId"/> (the root units when null); with
    /// <paramref name="recursive"/>, every descendant. The result is kept in <paramref name="cache"/>
    /// until the data changes.
    /// </summary>
    Task<ListResultDto<OrganizationUnitWithDetailsDto>> GetListAsync(
        IDistributedCache<OrganizationUnitWithDetailsDtoCollectionCacheItem> cache,
        Guid? parentId,
        bool recursive);

    /// <summary>
    /// The unit <paramref name="id"/> and all its descendants; every unit when null; empty for an unknown id.
    /// </summary>
    Task<ListResultDto<OrganizationUnitWithDetailsDto>> GetListAllAsync(Guid? id);
}
