using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EquipmentManagement.DataSources;

/// <summary>数据源标签: one tag (point) of a data source, optionally tied to a device property.</summary>
public class DataSourceTag : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    /// <summary>标签名称</summary>
    public string Name { get; set; }

    /// <summary>所属数据源 id</summary>
    public Guid DataSourceId { get; set; }

    /// <summary>数据协议类型 id (the data source's protocol)</summary>
    public Guid? DataSourceProtocol { get; set; }

    /// <summary>关联分类 id</summary>
    public Guid? RelatedTaxonId { get; set; }

    /// <summary>Extend-property entity id of the device the tag belongs to ({"Id":"device id"}).</summary>
    public string EntityId { get; set; }

    /// <summary>设备 id</summary>
    public Guid DeviceId { get; set; }

    protected DataSourceTag()
    {
    }

    public DataSourceTag(Guid id, Guid dataSourceId, string name, Guid? tenantId = null)
        : base(id)
    {
        DataSourceId = dataSourceId;
        Name = name;
        TenantId = tenantId;
    }
}
