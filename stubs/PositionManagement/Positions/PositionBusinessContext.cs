// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here): what the providers fill.
using System.Collections.Generic;

namespace Jalrinix.PositionManagement.Positions;

public class PositionBusinessContext
{
    public List<PositionBusinessGroup> Groups { get; } = new();
}
