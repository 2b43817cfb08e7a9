/*
 * Registers this assembly's embedded files with the virtual file system. It adds the
 * EquipmentManagement localization resource with zh-Hans as its default culture, and that resource
 * reads its texts from JSON files under /Localization/EquipmentManagement.
 */
using Jalrinix.EquipmentManagement.Localization;
using Volo.Abp.Application;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;

namespace Jalrinix.EquipmentManagement;

[DependsOn(
    typeof(AbpDddApplicationContractsModule),
    typeof(AbpLocalizationModule)
    )]
public class EquipmentManagementApplicationContractsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpVirtualFileSystemOptions>(options =>
        {
            // Makes the JSON files embedded in this assembly visible at the virtual path read
            // below.
            options.FileSets.AddEmbedded<EquipmentManagementApplicationContractsModule>();
        });

        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources
                .Add<EquipmentManagementResource>("zh-Hans")
                .AddVirtualJson("/Localization/EquipmentManagement");
        });
    }
}
