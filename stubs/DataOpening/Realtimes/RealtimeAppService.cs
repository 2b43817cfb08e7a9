// Stand-in for the maker's DataOpening service (realtime data, not available here):
// the readings are those of stubs/data/realtime-values.json (read on each call); the latest per tag wins.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataOpening.Realtimes.Dtos;
using StubData;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace DataOpening.Realtimes;

public class RealtimeAppService : IRealtimeAppService, ITransientDependency
{
    public const string DataFileName = "realtime-values";

    public Task<ListResultDto<RealtimeValueDto>> GetLastestAsync(GetLastestRequestDto input)
    {
        var tagIds = (input?.TagIds ?? new List<string>())
            .Where(x => !string.IsNullOrEmpty(x))
            .Distinct()
            .ToList();
        if (tagIds.Count == 0)
        {
            return Task.FromResult(new ListResultDto<RealtimeValueDto>(new List<RealtimeValueDto>()));
        }

        var latest = JsonDataFile.ReadList<RealtimeValueDto>(DataFileName)
            .Where(x => x?.TagId != null)
            .GroupBy(x => x.TagId)
            .ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.Time).First());

        var items = tagIds.Where(latest.ContainsKey).Select(x => latest[x]).ToList();
        return Task.FromResult(new ListResultDto<RealtimeValueDto>(items));
    }
}
