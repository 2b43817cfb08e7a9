// Stand-in for the maker's DataOpening service (realtime data, not available here): one reading of a tag.
using System;

namespace DataOpening.Realtimes.Dtos;

/// <summary>实时值</summary>
public class RealtimeValueDto
{
    public string TagId { get; set; }

    public string Value { get; set; }

    public DateTime Time { get; set; }
}
