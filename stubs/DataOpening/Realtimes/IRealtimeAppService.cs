// Stand-in for the maker's DataOpening service (realtime data, not available here): the realtime service as this module calls it.
using System.Threading.Tasks;
using DataOpening.Realtimes.Dtos;
using Volo.Abp.Application.Dtos;

namespace DataOpening.Realtimes;

/// <summary>实时数据服务</summary>
public interface IRealtimeAppService
{
    Task<ListResultDto<RealtimeValueDto>> GetLastestAsync(GetLastestRequestDto input);
}
