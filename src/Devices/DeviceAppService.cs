/*
 * Manages Device entities as an ABP CRUD application service guarded by create, delete and edit
 * permission names. The create and update mappings run the base DTO mapping and then copy the
 * request's position map and geometry onto the entity. Listing turns the organization-unit filter
 * into a list of ids, optionally adding the unit's children, then counts and pages through the
 * device repository and attaches asset DTOs fetched in one batch call. Creating devices from a
 * device model loads the model, its extend-property groups and its properties once. It then clones
 * those properties and groups for each new device, remapping group-to-property links through an id
 * map, and finally bulk-inserts devices, groups and properties in that order.
 */
using DataPipeline.Application.OrgaizationUnits;
using DataPipeline.Application.Contracts.OrgaizationUnits;
using DataPipeline.OrgaizationUnits;
using Jalrinix.AssetManagement.Assets;
using Jalrinix.AssetManagement.Assets.Dtos;
using Jalrinix.AuditLog.Core;
using Jalrinix.AuditLog.Core.DataWriter;
using Jalrinix.DeviceModelManagement.DeviceModels;
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.DeviceModelManagement.ExtendProperties.Dtos;
using Jalrinix.EquipmentManagement.DataSources;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.ExtendProperties.Extensions;
using Jalrinix.EquipmentManagement.ExtendRepository;
using Jalrinix.EquipmentManagement.Localization;
using Jalrinix.EquipmentManagement.Positions;
using Jalrinix.AbpExtensions.MultiTenancy;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.PositionManagement.DataControl.QueryInterceptors;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Json;

namespace Jalrinix.EquipmentManagement.Devices;

public partial class DeviceAppService : CrudAppService<
        Device, //The Device entity
        DeviceDto, //用于展示的Device DTO
        Guid, //Device实体的主键类型
        GetDevcieRequestDto, //分页并排序获取Device列表时的请求参数DTO
        DeviceCreateDto, //用于创建Device时的DTO
        DeviceUpdateDto>, //用于更新Device时的DTO
    IDeviceAppService
{
    /// <summary>
    /// Turns a device's extend-property key set into the entity id stored on each cloned property
    /// in CloneExtendProperty.
    /// </summary>
    private readonly IExtendPropertyManager _extendPropertyManager;
    private readonly IExtendPropertyTemplateRepository _propertyTemplateRepository;
    private readonly IExtendPropertyRepository _propertyRepository;
    private readonly IExtendPlusRepository _extendPlusRepository;
    /// <summary>
    /// The same repository instance is handed to the base class, so the default CRUD operations and
    /// the custom count, list and bulk-insert calls here all go through it.
    /// </summary>
    private readonly IDeviceRepository _deviceRepository;
    private readonly IDeviceCodeGenerator _deviceCodeGenerator;
    private readonly IDeviceManager _deviceManager;
    private readonly IDeviceExtendPropertyManager _deviceExtendPropertyManager;
    /// <summary>
    /// Used in CloneExtendProperty to work out the type of a device-model property.
    /// </summary>
    private readonly IJsonSerializer _jsonSerializer;
    private readonly IHdAuditLogDataWriter _hdAuditLogDataWriter;
    private readonly IDeviceDataSourceTagRepository _deviceDataSourceTagRepository;
    /// <summary>
    /// Queried once per page in MapDeviceWithAssetAsync to fill each DeviceDto's Asset.
    /// </summary>
    private readonly IAssetAppService _assetAppService;
    private readonly ILocalEventBus _localEventBus;
    public IDataFilter _dataFilter;
    private readonly IDistributedCache<DeviceCountInModelCache> _deviceCountInModelCache;
    /// <summary>
    /// Used together with OrgCache in GetListAsync to look up the child units of the requested
    /// organization unit.
    /// </summary>
    private readonly IHdOrganizationUnitLookupAppService _hdOrganizationUnitLookupAppService;
    private readonly IDataSourceTagRepository _dataSourceTagRepository;
    private readonly ITenantInformationService _tenantInformationService;
    private readonly IExtendPropertyAppService _extendPropertyManagementAppService;

    /// <summary>
    /// The base CRUD methods check these permission names; CreateDeviceFromModelAsync repeats the
    /// create name in its own Authorize attribute.
    /// </summary>
    protected override string CreatePolicyName => "EquipmentManagement.Device.Create";
    protected override string DeletePolicyName => "EquipmentManagement.Device.Delete";
    protected override string UpdatePolicyName => "EquipmentManagement.Device.Edit";

    /// <summary>
    /// Resolved from LazyServiceProvider on first access instead of being a constructor dependency.
    /// </summary>
    protected IDeviceDapperRepository DeviceDapperRepository => LazyServiceProvider.LazyGetRequiredService<IDeviceDapperRepository>();

    /// <summary>
    /// 分布式消息服务
    /// </summary>
    protected IDistributedEventBus DistributedEventBus { get; set; } = default!;

    protected DataSourceTagFileGeneratorHelper dataSourceTagFileGeneratorHelper => LazyServiceProvider.LazyGetRequiredService<DataSourceTagFileGeneratorHelper>();

    /// <summary>
    /// 数据过滤
    /// </summary>
    public IDataFilter<ISoftDelete>? SoftDeleteDataFilter { get; set; }

    /// <summary>
    /// 后台任务管理器
    /// </summary>
    protected IBackgroundJobManager BackgroundJobManager => LazyServiceProvider.LazyGetRequiredService<IBackgroundJobManager>();

    /// <summary>
    /// Set from the constructor's distributedCache argument and passed to the organization-unit
    /// lookup in GetListAsync.
    /// </summary>
    protected IDistributedCache<OrganizationUnitWithDetailsDtoCollectionCacheItem> OrgCache { get; }

    /// <summary>
    /// The device repository goes to the base constructor so the inherited Get, Update and Delete
    /// operations work on Device through it.
    /// </summary>
    public DeviceAppService(
        IDistributedEventBus distributedEventBus,
        IExtendPropertyManager extendPropertyManager,
        IExtendPropertyTemplateRepository propertyTemplateRepository,
        IExtendPropertyRepository propertyRepository,
        IDeviceRepository deviceRepository,
        IDeviceCodeGenerator deviceCodeGenerator,
        IDeviceManager deviceManager,
        IDeviceExtendPropertyManager deviceExtendPropertyManager,
        IJsonSerializer jsonSerializer,
        IHdAuditLogDataWriter hdAuditLogDataWriter,
        IAssetAppService assetAppService,
        IDistributedCache<DeviceCountInModelCache> deviceCountInModelCache,
        IDeviceDataSourceTagRepository deviceDataSourceTagRepository,
        ILocalEventBus localEventBus,
        IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService,
        IDistributedCache<OrganizationUnitWithDetailsDtoCollectionCacheItem> distributedCache,
        IDataFilter dataFilter,
        IExtendPlusRepository extendPlusRepository,
        IDataSourceTagRepository dataSourceTagRepository,
        ITenantInformationService tenantInformationService,
        IExtendPropertyAppService extendPropertyManagementAppService
        )
        : base(deviceRepository)
    {
        DistributedEventBus = distributedEventBus;
        _extendPropertyManager = extendPropertyManager;
        _propertyTemplateRepository = propertyTemplateRepository;
        _propertyRepository = propertyRepository;
        _deviceRepository = deviceRepository;
        _deviceCodeGenerator = deviceCodeGenerator;
        _deviceManager = deviceManager;
        _deviceExtendPropertyManager = deviceExtendPropertyManager;
        _jsonSerializer = jsonSerializer;
        _hdAuditLogDataWriter = hdAuditLogDataWriter;
        _assetAppService = assetAppService;
        _deviceCountInModelCache = deviceCountInModelCache;
        // These two settings select the localization resource for this service and the module
        // whose mapping configuration ObjectMapper uses.
        LocalizationResource = typeof(EquipmentManagementResource);
        ObjectMapperContext = typeof(EquipmentManagementApplicationModule);
        _deviceDataSourceTagRepository = deviceDataSourceTagRepository;
        _localEventBus = localEventBus;
        _hdOrganizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
        OrgCache = distributedCache;
        _dataFilter = dataFilter;
        _extendPlusRepository = extendPlusRepository;
        _dataSourceTagRepository = dataSourceTagRepository;
        _tenantInformationService = tenantInformationService;
        _extendPropertyManagementAppService = extendPropertyManagementAppService;
    }

    /// <summary>
    /// Runs the base DTO-to-entity mapping first, then overwrites Location and Geometry from
    /// Position. When Position is null, those two values stay whatever the base mapping produced.
    /// </summary>
    protected override async Task<Device> MapToEntityAsync(DeviceCreateDto createInput)
    {
        var entity = await base.MapToEntityAsync(createInput);

        if (createInput.Position != null)
        {
            //设备位置的存储迁移到Asset资产服务，基础平台
            entity.Location=createInput.Position.Map;
            entity.Geometry = createInput.Position.Geometry;
        }
        return entity;
    }

    /// <summary>
    /// Same order as the create mapping: base mapping first, then position. A null Position leaves
    /// Location and Geometry as they were after the base mapping.
    /// </summary>
    protected override async Task MapToEntityAsync(DeviceUpdateDto updateInput, Device entity)
    {
        await base.MapToEntityAsync(updateInput, entity);

        if (updateInput.Position != null)
        {
            //设备位置的存储迁移到Asset资产服务，基础平台
            entity.Location = updateInput.Position.Map;
            entity.Geometry = updateInput.Position.Geometry;
        }
    }

    /// <summary>
    /// Passes straight through to the base mapping, so single-item results from this class carry no
    /// Asset, unlike GetListAsync.
    /// </summary>
    protected override Task<DeviceDto> MapToGetOutputDtoAsync(Device entity)
    {
        return base.MapToGetOutputDtoAsync(entity);
    }

    protected override Task<List<DeviceDto>> MapToGetListOutputDtosAsync(List<Device> entities)
    {
        return base.MapToGetListOutputDtosAsync(entities);
    }

    /// <summary>
    /// Maps the whole page, gathers only the non-null AssetIds into one request and matches the
    /// returned assets back by id. For example, with three devices where two have assets A and B,
    /// the request is [A, B]; if only A comes back, the second device's Asset is null, and the
    /// device without an AssetId also gets null.
    /// </summary>
    private async Task<List<DeviceDto>> MapDeviceWithAssetAsync(List<Device> devices)
    {
        var result = ObjectMapper.Map<List<Device>, List<DeviceDto>>(devices);
        var assets = await _assetAppService.GetAssetsByIdsAsync(new GetAssetsByIdsRequestDto
        {
            Ids = result.Where(x => x.AssetId != null)
               .Select(x => x.AssetId!.Value)
               .ToList()
        }).ConfigureAwait(false);
        foreach (var item in result)
        {
            // FirstOrDefault yields null when AssetId is null or the asset was not returned, so
            // Asset is overwritten with null in those cases.
            AssetDto? asset = assets.Items.FirstOrDefault(x => x.Id == item.AssetId);
            item.Asset = asset;
        }
        return result;
    }

    [PositionFilterBeforeQuery(EquipmentPositionBusinesses.DeviceList,
        Required = false,
       OrganizationUnitFieldName = nameof(GetDevcieRequestDto.ManageOrganizationUnitId),
        ContainesChildrenFieldName = nameof(GetDevcieRequestDto.IncludeOrganizationUnitChildrenIds))]
    public async override Task<PagedResultDto<DeviceDto>> GetListAsync(GetDevcieRequestDto input)
    {
        // The list stays empty when no ManageOrganizationUnitId is given, holds just that id
        // otherwise, and also gets the lookup's unit ids when IncludeOrganizationUnitChildrenIds
        // is exactly true. A null value for that flag counts as false.
        var organizationUnitIds = new List<Guid>();
        if (input.ManageOrganizationUnitId != null)
        {
            organizationUnitIds.Add(input.ManageOrganizationUnitId.Value);
            if (input.IncludeOrganizationUnitChildrenIds == true)
            {
                var ous = await this._hdOrganizationUnitLookupAppService.GetListAsync(OrgCache, input.ManageOrganizationUnitId, true)
                    .ConfigureAwait(false);
                organizationUnitIds.AddRange(ous.Items.Select(x => x.Id));
            }
        }

        // Count and page take the same filter arguments, so the total in the paged result
        // describes the same set the page is cut from; the count query runs before the page query.
        var count = await _deviceRepository.GetCountAsync(
            input.Filter,
            input.IsBound,
            input.DeviceModelId,
            input.Status,
            input.IsCrucial,
            organizationUnitIds).ConfigureAwait(false);
        //使用我们构建的GetListAsync方法
        var devices = await _deviceRepository.GetListAsync(
            input.Filter,
            input.IsBound,
            input.DeviceModelId,
            input.Status,
            input.IsCrucial,
            organizationUnitIds,
            input.Sorting,
            input.SkipCount,
            input.MaxResultCount,
            includeDetails: true).ConfigureAwait(false);

        // Assets are attached only to the devices on this page, using one asset-service call.
        var subDeviceDtos = await MapDeviceWithAssetAsync(devices).ConfigureAwait(false);
        return new PagedResultDto<DeviceDto>(count, subDeviceDtos);
    }

    /// <summary>
    /// Only adds the audit-log attribute; the update itself is the base CRUD behavior.
    /// </summary>
    [HdAuditLog("设备", "更新")]
    public async override Task<DeviceDto> UpdateAsync(Guid id, DeviceUpdateDto input)
    {
        var result = await base.UpdateAsync(id, input).ConfigureAwait(false);
        return result;
    }


    /// <summary>
    /// Only adds the audit-log attribute around the base delete.
    /// </summary>
    [HdAuditLog("设备", "删除")]
    public async override Task DeleteAsync(Guid id)
    {
        await base.DeleteAsync(id).ConfigureAwait(false);
    }

    public override Task<DeviceDto> GetAsync(Guid id)
    {
        return base.GetAsync(id);
    }

    /// <summary>
    /// Returns the device model and hands back its properties and property groups by appending them
    /// to the caller's two lists. The caller therefore needs empty lists to get only this model's
    /// items. Both application services are resolved lazily on each call.
    /// </summary>
    private async Task<DeviceModelDto> GetDeviceModelInfo(Guid deviceModelId, List<DeviceModelExtendPropertyDto> sourceProperties, List<DeviceModelExtendPropertyGroupDto> sourceTemplates)
    {
        var deviceModelAppService = LazyServiceProvider.LazyGetRequiredService<IDeviceModelAppService>();
        var deviceModelExtendPropertyAppService = LazyServiceProvider.LazyGetRequiredService<IDeviceModelExtendPropertyAppService>();
        //获取设备模板信息
        var deviceModel = await deviceModelAppService.GetAsync(deviceModelId).ConfigureAwait(false);
        //获取设备模板的扩展属性组
        var extendPropertyGroups = await deviceModelExtendPropertyAppService.GetDeviceModelExtendPropertyGroupsAsync(deviceModelId).ConfigureAwait(false);
        //获取设备模板的扩展属性
        var extendProperties = await deviceModelExtendPropertyAppService.GetDeviceModelPropertiesAsync(new Jalrinix.DeviceModelManagement.ExtendProperties.Dtos.GetDeviceModelPropertiesRequestDto()
        {
            DeviceModelId = deviceModelId,
        }).ConfigureAwait(false);
        sourceProperties.AddRange(extendProperties.Items);
        sourceTemplates.AddRange(extendPropertyGroups.Items);
        return deviceModel;
    }

    /// <summary>
    /// Builds one device plus copies of the model's properties and groups, appending them to the
    /// caller's devices, properties and templates lists without saving anything. A passed-in device
    /// is reused as is; otherwise a new one is created, named newDeviceName or, if that is null,
    /// the model's name, with description, version, specification and system type copied from the
    /// model.
    /// </summary>
    private async Task<Device> CreateEntitiesFromDeviceModelAsync(
    DeviceModelDto deviceModel,
    List<DeviceModelExtendPropertyDto> sourceProperties,
    List<DeviceModelExtendPropertyGroupDto> sourceTemplates,
    List<Device> devices,
    List<ExtendProperty> properties,
    List<ExtendPropertyTemplate> templates,
    string? newDeviceName = null, Device? device = null)
    {
        if (device == null)
        {
            string deviceName = newDeviceName ?? deviceModel.Name;
            //通过实例创建设备
            device = await _deviceManager.CreateAsync(deviceName).ConfigureAwait(false);
            device.Name = deviceName;
            device.Description = deviceModel.Description;
            device.FromModelInstanceId = deviceModel.Id;
            device.FromModelInstanceVersion = deviceModel.Version;
            device.Specification = deviceModel.Specification;
            device.SystemType = deviceModel.SystemType;
            device.SystemTypeName = deviceModel.SystemTypeName;
            device.SetDeviceStatus(deviceModel.DeviceGroupId);
        }
        // Added in both branches, so a passed-in device also ends up in the caller's insert list.
        devices.Add(device);

        // 创建设备模型与设备属性的映射关系
        var propertyIdMap = new Dictionary<Guid, Guid>();

        // 为设备创建属性副本并添加设备id到实体id
        foreach (var item in sourceProperties)
        {
            var property = CloneExtendProperty(item, deviceModel.Id, device);
            // Every cloned property is locked before it is handed to the caller.
            property.SetIsLocked(true);
            // Dictionary.Add throws ArgumentException if two source properties share the same Id.
            propertyIdMap.Add(item.Id, property.Id);
            properties.Add(property);
        }

        // 为设备创建模板副本，添加冇ID设备ID到实体ID
        foreach (var groupTemplate in sourceTemplates)
        {
            var template = CloneExtendPropertyGroup(deviceModel.Id, device, groupTemplate);
            foreach (var propertyRelation in groupTemplate.Properties)
            {
                // The indexer throws KeyNotFoundException when a group lists a property id that is
                // not among sourceProperties.
                Guid propertyId = propertyIdMap[propertyRelation.PropertyId];
                template.AddProperty(propertyId, propertyRelation.Sort);
            }
            templates.Add(template);
        }

        return device;
    }

    /// <summary>
    /// Creates a group with a fresh id and a null entityId; its entity type name comes from the
    /// device for the group's property type. SetProperties records that type along with the source
    /// model id and source group id.
    /// </summary>
    private ExtendPropertyTemplate CloneExtendPropertyGroup(Guid deviceModelId, Device device, DeviceModelExtendPropertyGroupDto gItem)
    {
        var propertyType = gItem.GetPropertyType();
        string deviceExtendPropertyEntityTypeName = device.GetExtendPropertyGroupEntityTypeName(propertyType);
        var template = new ExtendPropertyTemplate(
            GuidGenerator.Create(),
            entityId: null,//需要重新实体ID
            entityType: deviceExtendPropertyEntityTypeName,
            gItem.Name,
            gItem.Description,
           CurrentTenant.Id);
        template.SetProperties(propertyType, deviceModelId, gItem.Id);
        return template;
    }

    /// <summary>
    /// Creates a fresh-id property bound to this device through an entity id that the
    /// extend-property manager builds from the device's keys. It copies the model property's
    /// display, type, limit and list settings, then its type, parent model id and extra properties.
    /// </summary>
    private ExtendProperty CloneExtendProperty(DeviceModelExtendPropertyDto item, Guid deviceModelId, Device device)
    {
        ExtendPropertyType itemPropertyType = item.GetPropertyType(_jsonSerializer);

        var extendPropertyEntityKeys = device.CreateExtendPropertyEntityId();
        var extendPropertyEntityId = _extendPropertyManager.ToEntityId(extendPropertyEntityKeys);
        var property = new ExtendProperty
        (
            GuidGenerator.Create(),
            item.FieldName,
            entityType: Device.EntityTypeName,
            extendPropertyEntityId,
            DisplayName: item.DisplayName,
            DataType: item.DataType,
            Sort: item.Sort,
            Value: item.Value,
            Description: item.Description,
            Editabled: item.Editabled,
            Required: item.Required,
            ListId: item.ListId,
            DataTypeId: item.DataTypeId,
            Unit: item.Unit,
            MaxLimit: item.MaxLimit,
            MinLimit: item.MinLimit,
            tenantId: CurrentTenant.Id
          );
        property.SetPropertyType(itemPropertyType);
        property.SetParentDeviceModelId(deviceModelId);
        //复制额外属性值
        if (item.ExtraProperties != null)
        {
            // Entries are copied one by one, so a key already set on the new property is
            // overwritten.
            foreach (var extraProperty in item.ExtraProperties)
            {
                property.SetProperty(extraProperty.Key, extraProperty.Value);
            }
        }
        return property;
    }

    /// <summary>
    /// The attribute enforces the create permission; the IDeviceAuthChecker call below runs before
    /// any model data is read, so an exception from it stops the call before anything is loaded or
    /// written.
    /// </summary>
    [Authorize("EquipmentManagement.Device.Create")]
    [HdAuditLog("设备", "创建")]
    public async Task CreateDeviceFromModelAsync(CreateDeviceFromModelDto input)
    {
        await LazyServiceProvider.GetRequiredService<IDeviceAuthChecker>().CheckAsync().ConfigureAwait(false);
        var devices = new List<Device>();
        var properties = new List<ExtendProperty>();
        var templates = new List<ExtendPropertyTemplate>();
        var sourceProperties = new List<DeviceModelExtendPropertyDto>();
        var sourceTemplates = new List<DeviceModelExtendPropertyGroupDto>();
        var deviceModel = await GetDeviceModelInfo(input.DeviceModelId, sourceProperties, sourceTemplates)
            .ConfigureAwait(false);
        // The model's existing device count is the numbering base. For example, model "Pump" with
        // 3 devices and Count 2 gives "Pump#4" and "Pump#5"; a Count of 0 or less skips the loop
        // and the three bulk inserts get empty lists.
        int currentCount = await _deviceRepository.GetCountByDeviceModelIdAsync(input.DeviceModelId).ConfigureAwait(false);
        for (int i = 1; i <= input.Count; i++)
        {
            // Every clone shares the source lists loaded once above. After the loop, devices, then
            // groups, then properties are bulk-inserted with autoSave set to true.
            await CreateEntitiesFromDeviceModelAsync(deviceModel,
                sourceProperties, sourceTemplates, devices, properties, templates,
                $"{deviceModel.Name}#{currentCount + i}").ConfigureAwait(false);
        }
        //批量插入新设备
        await _deviceRepository.InsertManyAsync(devices, true).ConfigureAwait(false);
        //批量插入模板
        await _propertyTemplateRepository.InsertManyAsync(templates, true).ConfigureAwait(false);
        //批量插入扩展属性
        await _propertyRepository.InsertManyAsync(properties, true).ConfigureAwait(false);
    }
}
