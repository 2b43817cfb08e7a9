// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here): the host's part.
// At start it runs every registered IPositionBusinessProvider into one PositionBusinessContext, keeps that context
// for the life of the application and logs each group and business in it.
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace Jalrinix.PositionManagement.Positions;

public class PositionManagementModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<PositionBusinessContext>();
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        var businesses = context.ServiceProvider.GetRequiredService<PositionBusinessContext>();
        foreach (var provider in context.ServiceProvider.GetServices<IPositionBusinessProvider>())
        {
            await provider.CreateAsync(businesses);
        }

        var logger = context.ServiceProvider.GetRequiredService<ILogger<PositionManagementModule>>();
        foreach (var group in businesses.Groups)
        {
            logger.LogInformation("Position business group {Group}", group.Name);
            foreach (var data in group.Data)
            {
                logger.LogInformation("Position business {Name} ({DisplayName})", data.Name, data.DisplayName);
            }
        }
    }
}
