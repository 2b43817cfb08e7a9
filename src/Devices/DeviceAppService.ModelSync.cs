/*
 * Pushes the current state of a device model onto the devices created from it: its properties, its
 * extended properties and its extended-property groups. It loads the target devices and the
 * model's properties and groups, then walks each device and sorts every change into separate
 * insert, update and delete lists. Extended properties and groups are matched to the model by
 * FieldName and by parent id. Changes from all devices are collected first and written at the end
 * inside one new transactional unit of work.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.DeviceModels;
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using Jalrinix.DeviceModelManagement.ExtendProperties.Dtos;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Jalrizo.FileManagement.Files;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Json;
using Volo.Abp.ObjectExtending;
using Volo.Abp.Timing;
using Volo.Abp.Uow;

namespace Jalrinix.EquipmentManagement.Devices;

public partial class DeviceAppService : CrudAppService<
    Device,
    DeviceDto,
    Guid,
    GetDevcieRequestDto,
    DeviceCreateDto,
    DeviceUpdateDto>, IDeviceAppService
{
    /// <summary>
    /// 同步更新的设备模型下的设备
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task SyncFromDeviceModelAsync(SyncDeviceFromDeviceModelDto input)
    {
        var devices = new List<Device>();

        // With no DeviceIds every device whose FromModelInstanceId equals the model id is synced;
        // otherwise only the listed ids that also come from this model are synced.
        if (input.DeviceIds.IsNullOrEmpty())
        {
            devices = await _deviceRepository.GetListAsync(x =>
                x.FromModelInstanceId.HasValue &&
                x.FromModelInstanceId.Value == input.DeviceModelId);
        }
        else
        {
            devices = await _deviceRepository.GetListAsync(x =>
                x.FromModelInstanceId.HasValue &&
                x.FromModelInstanceId.Value == input.DeviceModelId &&
                input.DeviceIds.Contains(x.Id));
        }

        var sourceProperties = new List<DeviceModelExtendPropertyDto>();
        var sourceTemplates = new List<DeviceModelExtendPropertyGroupDto>();

        // sourceProperties and sourceTemplates are filled only by this call, since nothing else
        // here adds to them.
        var deviceModel = await GetDeviceModelInfo(input.DeviceModelId, sourceProperties, sourceTemplates);

        var properties = new List<ExtendProperty>();
        var updateProperties = new List<ExtendProperty>();
        var deleteProperties = new List<ExtendProperty>();
        var groups = new List<ExtendPropertyTemplate>();
        var updateGroups = new List<ExtendPropertyTemplate>();
        var deleteGroups = new List<ExtendPropertyTemplate>();

        // Nothing is saved inside this loop; each device only adds entries to the shared lists.
        foreach (var device in devices)
        {
            device.SyncDeviceFromDeviceModel(deviceModel);
            var existingGroups = await _deviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device);
            var existingProperties = await _deviceExtendPropertyManager.GetExtendPropertiesAsync(device);
            ///构造扩展属性对应映射
            var propertyIdMap = new Dictionary<Guid, Guid>();
            

            ///将设备型号中的扩展属性复制到各个设备中
            foreach (var p in sourceProperties.Where(x => existingProperties.All(e => e.FieldName != x.FieldName)).ToList())
            {
                var propertyClone = CloneExtendProperty(p, deviceModel.Id, device);
                propertyClone.SetIsLocked(true);
                propertyIdMap.Add(p.Id, propertyClone.Id);
                properties.Add(propertyClone);
            }

            ///处理已经在设备上的扩展属性
            
            var deleted = existingProperties.Where(x=>x.GetIsMine() != true)
                .Where(x => sourceProperties.All(s => s.FieldName != x.FieldName)).ToList();
            deleteProperties.AddRange(deleted);
            foreach (var property in existingProperties.Where(x => sourceProperties.Any(s => s.FieldName == x.FieldName)).ToList())
            {
                var fromModelItem = sourceProperties.First(x => x.FieldName == property.FieldName);
                
                // Only locked properties take the model's values; the device keeps its own values
                // for unlocked ones.
                if (property.GetIsLocked() == true)
                {
                    var propertyType = fromModelItem.GetPropertyType(_jsonSerializer);
                    property.Update(property.Id, property.FieldName, property.EntityTypeName, property.EntityId,
                        fromModelItem.DisplayName, fromModelItem.DataType, fromModelItem.Sort, fromModelItem.Value,
                        fromModelItem.Description, fromModelItem.Editabled, fromModelItem.Required,
                        fromModelItem.ListId,
                        fromModelItem.MaxLimit, fromModelItem.MinLimit, fromModelItem.DataTypeId,
                        fromModelItem.Unit);
                    property.SetPropertyType(propertyType);
                    property.SetParentDeviceModelId(deviceModel.Id);
                    propertyIdMap.Add(fromModelItem.Id, property.Id);
                    if (fromModelItem.ExtraProperties != null)
                    {
                        foreach (var info in fromModelItem.ExtraProperties)
                        {
                            // Extra properties already present on the device keep their values;
                            // only missing keys are copied.
                            if (!property.HasProperty(info.Key))
                            {
                                property.SetProperty(info.Key,info.Value);
                            }
                        }
                    }
                    updateProperties.Add(property);
                }
                else
                {
                    // Unlocked properties are still mapped, so groups can reference them.
                    propertyIdMap.Add(fromModelItem.Id, property.Id);
                }
            }

            ///将设备模型中的扩展属性组复制到各个设备中
            foreach (var group in sourceTemplates.Where(x => existingGroups.All(g => g.GetParentId() != x.Id)).ToList())
            {
                var groupClone = CloneExtendPropertyGroup(deviceModel.Id, device, group);

                foreach (var p in group.Properties)
                {
                    // Every source property is mapped above, either as a clone or as an existing
                    // match, so this indexer finds each member that refers to a model property;
                    // any other id throws KeyNotFoundException.
                    var propertyId = propertyIdMap[p.PropertyId];
                    groupClone.AddProperty(propertyId,p.Sort);
                }
                groups.Add(groupClone);
            }

            ///设备型号中已移除的属性分组
            deleteGroups.AddRange(existingGroups.Where(x => x.GetParentId().HasValue)
                .Where(x => sourceTemplates.All(s => s.Id != x.GetParentId()!.Value)).ToList());
            
            ///处理来自设备型号的已有分组
            foreach (var group in existingGroups.Where(x=>x.GetParentId().HasValue)
                         .Where(x => sourceTemplates.Any(s => s.Id == x.GetParentId()!.Value)).ToList())
            {
                var propertyType = group.GetPropertyType();
                // The entity type name is worked out from the group's own property type, so a
                // renamed group stays bound to the right entity.
                var entityTypeName = device.GetExtendPropertyGroupEntityTypeName(propertyType);

                var fromModelItem =
                    sourceTemplates.Where(x => x.Id == group.GetParentId()!.Value).First();

                group.SetName(fromModelItem.Name);
                group.SetDescription(fromModelItem.Description);
                group.SetEntity(entityTypeName);
                
                group.SetProperties(propertyType, deviceModel.Id, fromModelItem.Id);

                foreach (var info in fromModelItem.Properties)
                {
                    var propertyId = propertyIdMap[info.PropertyId];
                    group.AddProperty(propertyId,info.Sort);
                    ///从要删除掉的属性中移除
                    foreach (var p in deleted.Select(x=>x.Id).ToList())
                    {
                        // Removes from the group the ids of properties queued for hard deletion on
                        // this device.
                        group.RemoveProperty(p);
                    }
                }

                updateGroups.Add(group);
            }
        }

        // Starts a new transactional unit of work (requiresNew, isTransactional), so all the
        // writes below commit together at CompleteAsync; leaving the scope without completing it
        // discards them.
        using var uow = UnitOfWorkManager.Begin(true, true);
            
        await _deviceRepository.UpdateManyAsync(devices, true);
        ///要删除的扩展属性和属性分组
        await _propertyRepository.HardDeleteAsync(deleteProperties, true);
        await _propertyTemplateRepository.HardDeleteAsync(deleteGroups, true);
        
        ///这些是设备上本来就有的扩展属性
        await _propertyRepository.UpdateManyAsync(updateProperties, true);
        
        foreach (var group in updateGroups)
        {
            // Groups are updated one at a time rather than with a batch call.
            await _propertyTemplateRepository.UpdateAsync(group, true);
        }
        
        // New properties are inserted before new groups, which reference their ids.
        await _propertyRepository.InsertManyAsync(properties, true);
        await _propertyTemplateRepository.InsertManyAsync(groups, true);
        
        await uow.CompleteAsync();
    }
}
