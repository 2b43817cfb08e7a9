// Stand-in for the maker's DataPipeline organisation-unit service (not available here):
// serves the unit tree of stubs/data/organization-units.json (read on each call; each unit names its parentId).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataPipeline.Application.Contracts.OrgaizationUnits;
using DataPipeline.OrgaizationUnits;
using Microsoft.Extensions.Caching.Distributed;
using StubData;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;

namespace DataPipeline.Application.OrgaizationUnits;

public class HdOrganizationUnitLookupAppService : IHdOrganizationUnitLookupAppService, ITransientDependency
{
    public const string DataFileName = "organization-units";

    public async Task<ListResultDto<OrganizationUnitWithDetailsDto>> GetListAsync(
        IDistributedCache<OrganizationUnitWithDetailsDtoCollectionCacheItem> cache,
        Guid? parentId,
        bool recursive)
    {
        if (cache == null)
        {
            return new ListResultDto<OrganizationUnitWithDetailsDto>(GetChildren(ReadAll(), parentId, recursive));
        }

        var key = $"OrganizationUnits:{parentId?.ToString() ?? "root"}:{recursive}:{JsonDataFile.VersionOf(DataFileName)}";
        var item = await cache.GetOrAddAsync(
            key,
            () => Task.FromResult(new OrganizationUnitWithDetailsDtoCollectionCacheItem
            {
                Items = GetChildren(ReadAll(), parentId, recursive)
            }),
            () => new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(10) }
        ).ConfigureAwait(false);

        return new ListResultDto<OrganizationUnitWithDetailsDto>(item?.Items ?? new List<OrganizationUnitWithDetailsDto>());
    }

    public Task<ListResultDto<OrganizationUnitWithDetailsDto>> GetListAllAsync(Guid? id)
    {
        var all = ReadAll();
        List<OrganizationUnitWithDetailsDto> result;
        if (id == null)
        {
            result = all;
        }
        else
        {
            var unit = all.FirstOrDefault(x => x.Id == id.Value);
            result = new List<OrganizationUnitWithDetailsDto>();
            if (unit != null)
            {
                result.Add(unit);
                result.AddRange(GetChildren(all, unit.Id, true));
            }
        }

        return Task.FromResult(new ListResultDto<OrganizationUnitWithDetailsDto>(result));
    }

    private static List<OrganizationUnitWithDetailsDto> GetChildren(
        List<OrganizationUnitWithDetailsDto> all, Guid? parentId, bool recursive)
    {
        var result = new List<OrganizationUnitWithDetailsDto>();
        var seen = new HashSet<Guid>();
        if (parentId.HasValue)
        {
            seen.Add(parentId.Value);
        }

        var queue = new Queue<Guid?>();
        queue.Enqueue(parentId);
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            foreach (var child in all.Where(x => x.ParentId == current))
            {
                if (!seen.Add(child.Id))
                {
                    continue;
                }

                result.Add(child);
                if (recursive)
                {
                    queue.Enqueue(child.Id);
                }
            }
        }

        return result;
    }

    private static List<OrganizationUnitWithDetailsDto> ReadAll()
    {
        return JsonDataFile.ReadList<OrganizationUnitWithDetailsDto>(DataFileName);
    }
}
