/*
 * Dictionary seeded with Id, Name, Code and a nullable TenantId, to which other keys can be added.
 */
namespace Jalrinix.EquipmentManagement.ExtendProperties.Dtos;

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
