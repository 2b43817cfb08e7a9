// Stand-in for the ExtendPropertyManagement module's application module (the maker's module is not available here).
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace Jalrinix.ExtendPropertyManagement
{
    [DependsOn(
        typeof(AbpDddApplicationModule),
        typeof(AbpAutoMapperModule))]
    public class ExtendPropertyManagementApplicationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddAutoMapperObjectMapper<ExtendPropertyManagementApplicationModule>();
            Configure<AbpAutoMapperOptions>(options =>
            {
                options.AddMaps<ExtendPropertyManagementApplicationModule>(validate: true);
            });
        }
    }
}
