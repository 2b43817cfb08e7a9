/*
 * Converts between a device Guid and the string entity id used by the extend-property system.
 * GetId reads an Id member from a JSON entity id. ToEntityId hands a one-entry dictionary keyed
 * "Id" to IExtendPropertyManager. Both methods resolve their services from ServiceProvider on each
 * call, so that property must be set first.
 */
using System;
using System.Collections.Generic;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Json;

namespace Jalrinix.EquipmentManagement.ExtendProperties;

public class DeviceEntityIdHelper : ITransientDependency
{
    public IServiceProvider ServiceProvider { get; set; }
    
    public Guid GetId(string entityId)
    {
        try
        {
            var jsonSerializer = ServiceProvider.GetRequiredService<IJsonSerializer>();
            var deviceEntityIdDto = jsonSerializer.Deserialize<DeviceEntityIdDto>(entityId);

            return deviceEntityIdDto.Id;
        }
        catch (Exception)
        {
            throw new UserFriendlyException($"从EntityId【{entityId}】中获取设备ID出错！");
        }
    }
    
    public string ToEntityId(Guid id)
    {
        var extendPropertyManager = ServiceProvider.GetRequiredService<IExtendPropertyManager>();

        var dict = new Dictionary<string, string>
        {
            { "Id", id.ToString() }
        };
        
        return extendPropertyManager.ToEntityId(dict);
    }
}
