using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EquipmentManagement.DataSources;

/// <summary>数据源: a system that serves data-source tags (e.g. a gateway or a SCADA server).</summary>
public class DataSource : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    /// <summary>名称</summary>
    public string Name { get; set; }

    /// <summary>协议类型 (base data) id</summary>
    public Guid? DataProtocolTypeId { get; set; }

    /// <summary>连接地址</summary>
    public string Address { get; set; }

    public string Description { get; set; }

    protected DataSource()
    {
    }
}
