// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here): its data-control abstractions module.
using Volo.Abp.Modularity;

namespace Jalrinix.PositionManagement.DataControl;

public class PositionManagementDataControlAbstractionsModule : AbpModule
{
}
