// Stand-in for the maker's DataOpening service (realtime data, not available here): request for the latest values of tags.
using System.Collections.Generic;

namespace DataOpening.Realtimes.Dtos;

/// <summary>获取最新值请求</summary>
public class GetLastestRequestDto
{
    public List<string> TagIds { get; set; } = new();
}
