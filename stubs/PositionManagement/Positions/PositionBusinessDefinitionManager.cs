// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here):
// runs every registered IPositionBusinessProvider into one context, as the position module does.
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.PositionManagement.Positions;

public class PositionBusinessDefinitionManager : ITransientDependency
{
    private readonly IEnumerable<IPositionBusinessProvider> _providers;

    public PositionBusinessDefinitionManager(IEnumerable<IPositionBusinessProvider> providers)
    {
        _providers = providers;
    }

    /// <summary>
    /// The business groups of every provider, in registration order.
    /// </summary>
    public async Task<PositionBusinessContext> CreateContextAsync()
    {
        var context = new PositionBusinessContext();
        foreach (var provider in _providers)
        {
            await provider.CreateAsync(context).ConfigureAwait(false);
        }

        return context;
    }
}
