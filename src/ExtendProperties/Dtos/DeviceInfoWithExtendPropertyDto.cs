using System;
using System.Collections.Generic;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

/// <summary>
/// A device as one flat object: Id, Name, Code, TenantId and one entry per property
/// (field name → value), set with <c>dto[fieldName] = value</c>.
/// </summary>
public class DeviceInfoWithExtendPropertyDto : Dictionary<string, object>
{
    public DeviceInfoWithExtendPropertyDto(Guid id, string name, string code, Guid? tenantId)
    {
        this["Id"] = id;
        this["Name"] = name;
        this["Code"] = code;
        this["TenantId"] = tenantId;
    }
}
