/*
 * Declares the AutoMapper maps that this module's application services use between domain entities
 * and DTOs. It covers devices, data sources, device status configurations, data source tags,
 * extend properties and templates, and early-warning rule DTOs bridged to the generic
 * early-warning contracts. The module registers these maps with validation on, so every
 * destination member must be mapped by name or explicitly ignored. For that reason the create and
 * update maps ignore identity, concurrency, audit and inaccessible-setter members, which leaves
 * those values to the entity and the store.
 */
using System.Linq.Expressions;
using AutoMapper;
using Jalrinix.AssetManagement.Assets.Dtos;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.DataSources;
using Jalrinix.EquipmentManagement.DataSources.Dtos;
using Jalrinix.EquipmentManagement.DeviceDataSourceTags;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.DeviceStatusConfigs;
using Jalrinix.EquipmentManagement.DeviceStatusConfigs.dtos;
using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;

namespace Jalrinix.EquipmentManagement;

public class EquipmentManagementApplicationAutoMapperProfile : Profile
{
    public EquipmentManagementApplicationAutoMapperProfile()
    {
        /*
         * You can configure your AutoMapper mapping configuration here.
         * Alternatively, you can split your mapping configurations
         * into multiple profile classes for a better organization.
         */
        CreateMap<Device, DeviceDto>()
            .Ignore(x => x.Asset);
        
        // This event map has no ignores, so every DeviceEto member has to match a Device member by
        // name to pass validation.
        CreateMap<Device, DeviceEto>();
            
        // On create, Critical and FromModelInstanceVersion are never taken from the DTO. Id and
        // ConcurrencyStamp also come from the entity, not from the caller.
        CreateMap<DeviceCreateDto, Device>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.FromModelInstanceVersion)
            .Ignore(x => x.Critical)
            .IgnoreAllPropertiesWithAnInaccessibleSetter();
        // Unlike create, Critical is not ignored here, so on update it is mapped by name like the
        // other members.
        CreateMap<DeviceUpdateDto, Device>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x=>x.Id)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.FromModelInstanceVersion)
            .IgnoreAllPropertiesWithAnInaccessibleSetter();
        
        // Both extend property maps leave PropertyType, ParentId and IsConfiguredEarlyWarning at
        // their defaults after mapping.
        CreateMap<ExtendPropertyDto, DeviceExtendPropertyDto>()
            .Ignore(x => x.PropertyType)
            .Ignore(x => x.ParentId)
            .Ignore(x => x.IsConfiguredEarlyWarning);
        
        CreateMap<ExtendProperty, DeviceExtendPropertyDto>()
            .Ignore(x => x.PropertyType)
            .Ignore(x => x.ParentId)
            .Ignore(x => x.IsConfiguredEarlyWarning);
        
        // PropertyType on the group DTO is likewise left at its default.
        CreateMap<ExtendPropertyTemplate, DeviceExtendPropertyGroupDto>()
            .Ignore(x=>x.PropertyType);
        
        CreateMap<ExtendPropertyTemplateRelation, ExtendPropertyGroupRelation>();
        
        CreateMap<DeviceStatusConfiguration, DeviceStatusConfigurationDto>();

        // The device early-warning rules are stored by the generic early-warning service: the app
        // service sets EntityTypeName/EntityId, and reads ExtendPropertyId back from EntityId.
        CreateMap<DeviceEarlyWarningConfigureCreateDto, EarlyWarningConfigureCreateDto>()
            .Ignore(x => x.EntityTypeName)
            .Ignore(x => x.EntityId);
        // The update rule DTOs map member for member, with nothing ignored.
        CreateMap<DeviceEarlyWarningConfigureUpdateDto, EarlyWarningConfigureUpdateDto>();
        CreateMap<EarlyWarningConfigureDto, DeviceEarlyWarningConfigureDto>()
            .Ignore(x => x.ExtendPropertyId);

        CreateMap<DataSourceTag, DataSourceTagListDto>();

        CreateMap<ExtendProperty, DeviceExtendPropertyWithDatasourceTagDto>();

        CreateMap<DataSource, DataSourceDto>();
        // As for devices: Id, concurrency stamp, audit fields and tenant are left to the entity and
        // the store.
        CreateMap<DataSourceCreateDto, DataSource>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.ConcurrencyStamp)
            .IgnoreAllPropertiesWithAnInaccessibleSetter();
        // Update mirrors create: an incoming DTO cannot overwrite the Id, concurrency stamp or
        // audit fields of the stored data source.
        CreateMap<DataSourceUpdateDto, DataSource>()
            .IgnoreFullAuditedObjectProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.ConcurrencyStamp)
            .IgnoreAllPropertiesWithAnInaccessibleSetter();
    }
}
