// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here): a group of businesses.
using System.Collections.Generic;

namespace Jalrinix.PositionManagement.Positions;

/// <summary>岗位业务分组</summary>
public class PositionBusinessGroup
{
    public string Name { get; }

    public List<PositionBusinessData> Data { get; } = new();

    public PositionBusinessGroup(string name)
    {
        Name = name;
    }
}
