/*
 * Part of the device application service: it lists devices, sets code and status on create and
 * update, and manages the links between a device and data-source tags together with the extended
 * properties attached to each link. A link is a DeviceDataSourceTag row, and its extended
 * properties are stored apart from it, tied to it by ForeignKeyId equal to the link Id and
 * ForeignTableName equal to DeviceDataSourceTagConsts.FT_TABLE_NAME. The add and update methods
 * write the link first and then hand its properties to _extendPropertyManager. The tag-list query
 * joins the properties back by those same two keys.
 */
using Jalrinix.AbpExtensions.Query;
using Jalrinix.EquipmentManagement.DataSources;
using Jalrinix.EquipmentManagement.DeviceDataSourceTags;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Jalrinix.RealtimeStorage;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// 设备管理服务
/// </summary>
public partial class DeviceAppService :
    CrudAppService<Device, DeviceDto, Guid, GetDevcieRequestDto, DeviceCreateDto,DeviceUpdateDto>, IDeviceAppService
{
    /// <summary>
    /// 根据设备模型id获取设备列表
    /// </summary>
    /// <param name="deviceModelId"></param>
    /// <returns></returns>
    public async Task<ListResultDto<DeviceDto>> GetListByDeviceModelIdAsync(Guid? deviceModelId)
    {
        // Both branches below replace this empty list, so it is only a starting value.
        var result = new List<Device>();
 
        if(!deviceModelId.HasValue)
        {
            // With no model id, only devices that were not created from a model instance are
            // returned, and devices whose Status text is "已报废" are left out.
            result = await _deviceRepository.GetListAsync(x=>x.FromModelInstanceId.HasValue==false && x.Status!="已报废");
        }
        else
        {
            // With a model id, the selection is left to the repository's own query for that model.
            result = await _deviceRepository.GetListByDeviceModelIdAsync(deviceModelId.Value);
        }
           
        // The whole list is mapped and returned with no paging, so the result size grows with the
        // number of matching devices.
        return new ListResultDto<DeviceDto>(await MapToGetListOutputDtosAsync(result));
    }

    /// <summary>
    /// 创建一个设备
    /// </summary>
    /// <param name="createInput"></param>
    /// <returns></returns>
    public override async Task<Device> CreateEntityAsync(DeviceCreateDto createInput)
    {
       // The base call builds the entity from the DTO first; the code and status set afterwards
       // therefore override anything that mapping produced.
       var entity= await base.CreateEntityAsync(createInput);

       // The generator is asked for a new code on each create. Update never calls it, so the code
       // stays fixed after creation.
       var code = await _deviceCodeGenerator.CreateAsync();

       entity.SetCode(code);
       // Group, status id and status text are applied together, so create and update
       // (UpdateEntityAsync) keep the same status rules.
       entity.SetDeviceStatus(createInput.DeviceGroupId,createInput.DeviceStatuId,createInput.Status);
       return entity;
    }
    /// <summary>
    /// 实例化编辑输入
    /// </summary>
    /// <param name="updateInput"></param>
    /// <param name="entity"></param>
    /// <returns></returns>
    public override async Task UpdateEntityAsync(DeviceUpdateDto updateInput, Device entity)
    {
        // Base mapping runs first and SetDeviceStatus runs after it, so group, status id and
        // status text always come from SetDeviceStatus and not from plain property mapping.
        await base.UpdateEntityAsync(updateInput, entity);
        entity.SetDeviceStatus(updateInput.DeviceGroupId,updateInput.DeviceStatuId, updateInput.Status);
    }


  

    /// <summary>
    /// 获取指定设备可以添加的 数据源标签 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<PagedResultDto<DeviceDataSourceTagWithPropertyDto>> GetDeviceToDataSourceTagListAsync(GetDeviceDataSourceTagsDto input)
    {
        // Each filter applies only when its input is set. With none set, every device-tag link that
        // has a data-source tag, for every device, is returned.
        var query = _deviceDataSourceTagRepository.WithDetails(x => x.DataSourceTag).Where(x => x.DataSourceTag != null).WhereIf(!input.Filter.IsNullOrEmpty(), x => x.DataSourceTag.Name.Contains(input.Filter))
                .WhereIf(input.DataSourceId != null, x => x.DataSourceTag.DataSourceId == input.DataSourceId)
                .WhereIf(input.DataProtocolTypeId != null, x => x.DataSourceTag.DataSourceProtocol == input.DataProtocolTypeId)
                .WhereIf(input.DeviceId != null, x => x.DeviceId == input.DeviceId);
        
        // Only properties filed under the device-tag link table are joined, so a property that
        // belongs to another table but has a matching key id is not picked up.
        var extendPropertyQuery = _propertyRepository.GetQueryable().Where(x=>x.ForeignTableName==DeviceDataSourceTagConsts.FT_TABLE_NAME);
        var extendPropertyTemplateQuery = _propertyTemplateRepository.GetQueryable().Where(x=>x.ForeignTableName==DeviceDataSourceTagConsts.FT_TABLE_NAME);
        
        // Both joins are left joins. A link with no properties gives one row with a null
        // ExtendProperty, and a link with two properties gives two rows. A property whose template
        // id matches no template keeps a null PropertyTemplateName.
        var joinQuery = from deviceDataSourceTag in query
            join extendProperty in extendPropertyQuery  on  deviceDataSourceTag.Id equals extendProperty.ForeignKeyId 
                into properties
            from property in properties.DefaultIfEmpty()
            join extendPropertyTemplate in extendPropertyTemplateQuery on (property == null ? null : property.ExtendPropertyTemplateId) equals
                extendPropertyTemplate.Id into templates
            from template in templates.DefaultIfEmpty()
     
            select new DeviceDataSourceTagWithPropertyDto
            {
                Id = deviceDataSourceTag.Id,
                DataSourceTag = ObjectMapper.Map<DataSourceTag, DataSourceTagListDto>(deviceDataSourceTag.DataSourceTag),
                ExtendProperty =
                    property == null ? null : ObjectMapper.Map<ExtendProperty, ExtendPropertyDto>(property),
                PropertyTemplateName = template==null?null:template.Name,
            };

        // Rows are grouped by the device-tag link's Id, so a link with several extended properties
        // becomes one row. The first joined row supplies the Id and the tag DTO.
        var groupedQuery = from deviceDataSourceTag in joinQuery
            group deviceDataSourceTag by new
            {
                Id = deviceDataSourceTag.Id,
            }
            into g
            select new DeviceDataSourceTagWithPropertyDto
            {
               // The null-property rows from links that have no properties are filtered out, so
               // such a link ends up with an empty ExtendPropertyTags list rather than a list
               // holding a null entry.
               Id = g.First().Id,
               DataSourceTag = g.First().DataSourceTag,
               ExtendPropertyTags = g.Select(x=>x.ExtendProperty).Where(x => x != null).Select(x=>new ExtendPropertyTagDto
               {
                   Id = x.Id,
                   Name = x.Name,
                   Value = x.Value
               }).ToList()
            };

        // Results are sorted by tag Id, descending, then by link Id, before paging so that
        // SkipCount and MaxResultCount give the same pages on repeated calls.
        groupedQuery = groupedQuery.OrderByDescending(x=>x.DataSourceTag.Id).ThenBy(x => x.Id);
         // Paging is applied to the grouped and ordered query. For example, SkipCount 20 with
         // MaxResultCount 10 returns grouped links 21 to 30.
         var result =  await  groupedQuery.PageResult(input.SkipCount, input.MaxResultCount);

         return result;
         
    }
    /// <summary>
    /// 获取设备表格属性
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<PagedResultDto<DevicePropertyWithReatimeTagDto>> GetDetailDevicePropertyListToDataSourceTag(GetDeviceDataSourceTagsDto input)
    {

        var executeResultTag = await _deviceManager.GetExecuteResultTag();


        // Only templates for device-tag links are loaded, and ExtendPropertyModel is included
        // because the grouping below reads its Name. An empty ExtendPropertyModelIds list applies
        // no model filter.
        var tagTableTemplates = await _propertyTemplateRepository
            .WithDetails(x => x.ExtendPropertyModel)
            .WhereIf(!input.Filter.IsNullOrEmpty(), x => x.Name.Contains(input.Filter))
            .Where(x => x.ForeignTableName == DeviceDataSourceTagConsts.FT_TABLE_NAME)
            .WhereIf(input.ExtendPropertyModelIds.Count > 0, x => input.ExtendPropertyModelIds.Contains(x.ExtendPropertyModelId))
            .ToListAsync();
        
        // Templates are grouped by their model's name. Two models that share a name merge into one
        // form group; templates without a model form one group without a name.
        var formGroups = from p in tagTableTemplates
            group p by p.ExtendPropertyModel?.Name into g
            select new ExtendPropertyModelFormDto()
            {
                // The group key is this same model name, so taking it from the first template
                // gives the group's own name, or null for templates that have no model.
                FormGroup = g.First().ExtendPropertyModel?.Name,
                FormItems = g.Select(x => new ExtendPropertyFormItemDto()
                {
                    TemplateId = x.Id,
                    TemplateName = x.Name,
                    Description = x.Description,
                    FormType = x.FormType,
                    IsRequired = x.IsRequired ?? false,
                    DataDictionaryTypeCode = x.DataDictionaryType, //字典类型code
                    DataDictionaries = null, //字典选项数据
                }).ToList(),
            };
        var helper =  new ObjectCalculatorHelper();
        foreach (var item in  formGroups)
        {
            foreach (var formItem in item.FormItems)
            {
                // Each form item is registered on the helper under its template name, together
                // with its form type.
                await helper.AddPropertyAsync(formItem.TemplateName, formItem.FormType);
            }
        }

        var instance = await helper.CreateInstanceAsync();

        var result = new PagedResultDto<DevicePropertyWithReatimeTagDto>();
        result.Items = new List<DevicePropertyWithReatimeTagDto>();

        return result;
        
    }
    

    /// <summary>
    /// 修改设备数据源标签
    /// </summary>
    /// <param name="id"></param>
    /// <param name="deviceDataSourceTagDto"></param>
    /// <returns></returns>
    /// <exception cref="Volo.Abp.UserFriendlyException"></exception>
    public async Task UpdateDataSourceTagAsync(Guid id, DeviceDataSourceTagUpdateDto deviceDataSourceTagDto)
    {
        // The link is loaded with its details so that SetDataSourceTag works on a fully loaded
        // entity.
        var entity = await _deviceDataSourceTagRepository.WithDetails().FirstOrDefaultAsync(x=>x.Id==id);

        // A missing link stops the update before any tag lookup or property write takes place.
        if (entity==null)
        {
            throw new UserFriendlyException("数据不存在或已被删除.");
        }

        // FindAsync gives null for an unknown tag id, and the check below turns that into a
        // user-facing error.
        var tag= await _dataSourceTagRepository.FindAsync(deviceDataSourceTagDto.DataSourceTagId);
        if (tag==null)
        {
            throw new UserFriendlyException("数据源标签不存在或已被删除.");
        }
        // The new tag is set on the tracked link entity. No explicit repository update call is
        // made here.
        entity.SetDataSourceTag(tag);
        // 管理传入的扩展属性信息以及和数据库进行对比，如果新增或修改了集合元素则更新数据库的数据获取关联ID
        var handledProperties = new List<ExtendPropertyCreateOrUpdateDto>();
        // Each incoming property is tied to this link through ForeignKeyId and the link table
        // name, so the tag-list query can join it back. The incoming Id is passed through so the
        // manager can match it against stored properties.
        foreach (var item in deviceDataSourceTagDto.ExtendPropertys)
        {
           handledProperties.Add(new ExtendPropertyCreateOrUpdateDto()
           {
               Id = item.Id,
               Value = item.Value,
               Name = item.Name,
               ExtendPropertyTemplateId = item.ExtendPropertyTemplateId,
               ForeignKeyId = entity.Id,
               ForeignTableName = DeviceDataSourceTagConsts.FT_TABLE_NAME
           });
        }
        // The whole list goes to the manager in one call.
        await _extendPropertyManager.CreatesOrUpdateByTemplateAsync(handledProperties);

    }
    /// <summary>
    /// 设备添加数据源标点
    /// </summary>
    /// <param name="deviceId"></param>
    /// <param name="deviceDataSourceTagDtos"></param>
    /// <returns></returns>
    /// <exception cref="Volo.Abp.UserFriendlyException"></exception>
    public async Task AddDeviceDataSourceTagAsync(Guid deviceId, List<DeviceDataSourceTagCreateDto> deviceDataSourceTagDtos)
    {
        // All requested tags are fetched in one query by their ids, and each DTO then looks up its
        // tag in memory.
        var dataSourceTags = await _dataSourceTagRepository.GetListAsync(x=>deviceDataSourceTagDtos.Select(x=>x.DataSourceTagId).Contains(x.Id));
        foreach (var deviceDataSourceTagCreateDto in deviceDataSourceTagDtos)
        {
            // A DTO whose tag id is not in the fetched list raises a user-facing error when the
            // loop reaches it.
            var dataSourceTag = dataSourceTags.Find(x => x.Id == deviceDataSourceTagCreateDto.DataSourceTagId);
            if (dataSourceTag==null)
            {
                throw new UserFriendlyException("数据源标签不存在或已被删除");
            }

            var entity = new DeviceDataSourceTag();
            entity.DataSourceTag = dataSourceTag;
            entity.SetDeviceId(deviceId);
            // The insert is saved at once, so the link row exists before properties that point at
            // entity.Id are created.
            await _deviceDataSourceTagRepository.InsertAsync(entity,true);


            // The property DTOs carry no Id, so every property given here is created as new for
            // the just-inserted link.
            var extendPropertys = new List<ExtendPropertyDto>();
            foreach (var item in deviceDataSourceTagCreateDto.ExtendPropertys)
            {
                extendPropertys.Add(new ExtendPropertyDto()
                {
                    Value = item.Value,
                    Name = item.Name,
                    ExtendPropertyTemplateId = item.ExtendPropertyTemplateId
                });
            }
            // The new link's Id becomes the owner of these properties.
            await _extendPropertyManager.CreateExtendPropertysByTemplates(entity.Id,extendPropertys);

        }
    }
    /// <summary>
    /// 设备移除数据源标签
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async Task RemoveDeviceDataSourceTag(Guid id)
    {
        // The link is deleted by its own Id, which is not a device Id or a tag Id.
        await _deviceDataSourceTagRepository.DeleteAsync(id);
    }

    /// <summary>
    /// The id is passed unchanged to the device manager, which builds the realtime tag access
    /// points.
    /// </summary>
    public Task<RealtimeTagAccess[]> GetRealtimeTagAccessPoint(Guid id)
    {
        return _deviceManager.GetRealtimeTagAccessPoint(id);
    }
}
