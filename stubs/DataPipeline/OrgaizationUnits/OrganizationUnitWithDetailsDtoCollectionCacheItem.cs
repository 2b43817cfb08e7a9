// Stand-in for the maker's DataPipeline organisation-unit service (not available here): the cache entry of a unit list.
using System.Collections.Generic;
using DataPipeline.Application.Contracts.OrgaizationUnits;

namespace DataPipeline.OrgaizationUnits;

/// <summary>组织机构列表缓存项</summary>
public class OrganizationUnitWithDetailsDtoCollectionCacheItem
{
    public List<OrganizationUnitWithDetailsDto> Items { get; set; } = new();
}
