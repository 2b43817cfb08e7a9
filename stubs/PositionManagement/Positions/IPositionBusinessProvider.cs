// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here):
// a module that declares the businesses a position can be granted data rights on.
using System.Threading.Tasks;

namespace Jalrinix.PositionManagement.Positions;

/// <summary>岗位业务提供者</summary>
public interface IPositionBusinessProvider
{
    /// <summary>Adds this module's business groups to the context.</summary>
    Task CreateAsync(PositionBusinessContext context);
}
