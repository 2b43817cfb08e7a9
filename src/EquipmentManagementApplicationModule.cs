/*
 * Wires the equipment management application layer into the ABP module system. The DependsOn list
 * makes those modules configure before this one. ConfigureServices registers an AutoMapper object
 * mapper for this module's context and loads its profiles. PostConfigureServices applies the audit
 * log setup for this module after every module's ConfigureServices has run.
 */
using Jalrinix.AuditLog.Core;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Jalrinix.ExtendPropertyManagement;
using Jalrizo.Abp.Notification;
using Jalrizo.FileManagement;
using Jalrinix.PositionManagement.DataControl;
using Jalrinix.RealtimeStorage;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Modularity;

namespace Jalrinix.EquipmentManagement;

[DependsOn(
    typeof(RealtimeStorageDomainSharedModule),
    typeof(FileManagementHttpApiClientModule),
    typeof(NotificationApplicationContractsModule),
    typeof(AbpBackgroundJobsModule),
    typeof(EquipmentManagementDomainModule),
    typeof(EquipmentManagementApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule),
    typeof(ExtendPropertyManagementApplicationModule),
    typeof(HdAuditLogCoreModule),
    typeof(PositionManagementDataControlAbstractionsModule)
    )]
public class EquipmentManagementApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // This context type matches the ObjectMapperContext set in EquipmentManagementAppService,
        // so services deriving from that class use these maps.
        context.Services.AddAutoMapperObjectMapper<EquipmentManagementApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate on, any unmapped destination member in this assembly's profiles fails
            // configuration validation.
            options.AddMaps<EquipmentManagementApplicationModule>(validate: true);
        });
    }

    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        context.PostConfigureAuditLog<EquipmentManagementApplicationModule>();
    }
}
