using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EquipmentManagement.DeviceStatusConfigs;

public class DeviceStatusConfiguration : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>Set by the repository from the current tenant on insert.</summary>
    public Guid? TenantId { get; protected set; }

    /// <summary>判断表达式</summary>
    public string Expressions { get; private set; }

    /// <summary>状态值</summary>
    public string Value { get; private set; }

    /// <summary>运行状态(基础数据)Id</summary>
    public Guid DeviceStatuId { get; private set; }

    /// <summary>运行状态名称, copied from the base data when the configuration is saved.</summary>
    public string DeviceStatusName { get; private set; }

    public DeviceStatusConfiguration(Guid id, string expressions, string value, Guid deviceStatuId, string deviceStatusName)
        : base(id)
    {
        Update(expressions, value, deviceStatuId, deviceStatusName);
    }

    public void Update(string expressions, string value, Guid deviceStatuId, string deviceStatusName)
    {
        Expressions = expressions;
        Value = value;
        DeviceStatuId = deviceStatuId;
        DeviceStatusName = deviceStatusName;
    }
}
