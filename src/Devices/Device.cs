using Jalrinix.DeviceModelManagement.ExtendProperties;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备</summary>
public class Device : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public const string EntityTypeName = "Jalrinix.EquipmentManagement.Devices.Device";

    public Guid? TenantId { get; protected set; }

    /// <summary>设备名称</summary>
    public string Name { get; set; }

    /// <summary>设备编码, given by the code generator or by an asset link.</summary>
    public string Code { get; private set; }

    public string Description { get; set; }

    /// <summary>设备状态 (text), e.g. "已报废".</summary>
    public string Status { get; private set; }

    /// <summary>设备状态分组 (base data) id</summary>
    public Guid? DeviceGroupId { get; private set; }

    /// <summary>设备状态 (base data) id</summary>
    public Guid? DeviceStatuId { get; private set; }

    /// <summary>来源设备型号 id</summary>
    public Guid? FromModelInstanceId { get; set; }

    /// <summary>来源设备型号版本</summary>
    public string FromModelInstanceVersion { get; set; }

    /// <summary>规格型号</summary>
    public string Specification { get; set; }

    public string SystemType { get; set; }

    public string SystemTypeName { get; set; }

    public string Location { get; internal set; }

    public string Geometry { get; internal set; }

    /// <summary>关联资产 id</summary>
    public Guid? AssetId { get; private set; }

    /// <summary>资产所属基地 id</summary>
    public Guid? AssetBaseId { get; set; }

    /// <summary>资产层级节点 id</summary>
    public Guid? AssetHierarchyNodeId { get; set; }

    /// <summary>排序</summary>
    public int? Sequence { get; set; }

    /// <summary>管理组织机构 id</summary>
    public Guid? ManageOrganizationUnitId { get; set; }

    /// <summary>是否关键设备</summary>
    public bool Critical { get; set; }

    /// <summary>数据源点位: the data-source tags bound to this device's properties.</summary>
    public virtual ICollection<DeviceDataSourceTag> DataSourceTags { get; protected set; }

    protected Device()
    {
        DataSourceTags = new List<DeviceDataSourceTag>();
    }

    public Device(Guid id, string name, Guid? tenantId = null)
        : base(id)
    {
        Name = name;
        TenantId = tenantId;
        DataSourceTags = new List<DeviceDataSourceTag>();
    }

    public Device SetCode(string code)
    {
        Code = code;
        return this;
    }

    public Device SetAssetId(Guid? assetId)
    {
        AssetId = assetId;
        return this;
    }

    public Device SetCritical(bool critical)
    {
        Critical = critical;
        return this;
    }

    /// <summary>Sets the status group only; the status id and text stay as they are.</summary>
    public Device SetDeviceStatus(Guid? deviceGroupId)
    {
        DeviceGroupId = deviceGroupId;
        return this;
    }

    /// <summary>Sets the status group, status id and status text to exactly the given values.</summary>
    public Device SetDeviceStatus(Guid? deviceGroupId, Guid? deviceStatuId, string? status)
    {
        DeviceGroupId = deviceGroupId;
        DeviceStatuId = deviceStatuId;
        Status = status;
        return this;
    }

    public DeviceDataSourceTag AddDataSourceTag(Guid filedId, string dataGroup, string tagId, string bindTagName, bool isUpdate = true)
    {
        if (isUpdate)
        {
            var bound = DataSourceTags.Where(x => x.FiledId == filedId).ToList();
            if (bound.Count > 0)
            {
                var kept = bound[0];
                foreach (var other in bound.Skip(1))
                {
                    DataSourceTags.Remove(other);
                }

                kept.SetTag(dataGroup, tagId, bindTagName);
                return kept;
            }
        }

        var tag = new DeviceDataSourceTag(Guid.NewGuid(), Id, filedId, dataGroup, tagId, bindTagName);
        DataSourceTags.Add(tag);
        return tag;
    }

    /// <summary>The keys of this device's extend-property entity id: {"Id": device id}.</summary>
    public Dictionary<string, string> CreateExtendPropertyEntityId()
    {
        return new Dictionary<string, string>
        {
            { "Id", Id.ToString() }
        };
    }

    public string GetExtendPropertyGroupEntityTypeName(ExtendPropertyType propertyType)
    {
        return $"{EntityTypeName}|{Id}|{propertyType}";
    }
}
