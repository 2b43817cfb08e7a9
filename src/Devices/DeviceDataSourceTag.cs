using System;
using System.Collections.Generic;
using Jalrinix.EquipmentManagement.DataSources;
using Jalrinix.Extensions;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// 设备数据源点位: binds a device property (FiledId) to a data-source tag. A child entity of <see cref="Device"/>.
/// </summary>
public class DeviceDataSourceTag : Entity<Guid>, IHasCreationTime
{
    private DataSourceTag _dataSourceTag;

    public Guid DeviceId { get; private set; }

    /// <summary>
    /// Id of the device's extend property the tag is bound to.
    /// </summary>
    public Guid FiledId { get; private set; }

    /// <summary>
    /// 数据分组
    /// </summary>
    public string DataGroup { get; private set; }

    /// <summary>
    /// 点位 id
    /// </summary>
    public string TagId { get; private set; }

    /// <summary>
    /// 点位名称
    /// </summary>
    public string BindTagName { get; private set; }

    /// <summary>
    /// Set by the repository when the tag is stored.
    /// </summary>
    public DateTime CreationTime { get; protected set; }

    public Guid? DataSourceTagId { get; private set; }

    /// <summary>
    /// The data-source tag (navigation); setting it also sets <see cref="DataSourceTagId"/>.
    /// </summary>
    public DataSourceTag DataSourceTag
    {
        get => _dataSourceTag;
        set
        {
            _dataSourceTag = value;
            DataSourceTagId = value?.Id;
        }
    }

    /// <summary>
    /// The names the tag is known by (tag id, bound name, data-source tag name) and its taxon, for name/taxon specifications.
    /// </summary>
    public DataSourceTagNames DataSourceTagNames
    {
        get
        {
            var names = new List<string>();
            foreach (var name in new[] { TagId, BindTagName, DataSourceTag?.Name })
            {
                if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                {
                    names.Add(name);
                }
            }

            return new DataSourceTagNames
            {
                Names = names,
                RelatedTaxonId = DataSourceTag?.RelatedTaxonId
            };
        }
    }

    public DeviceDataSourceTag()
    {
    }

    public DeviceDataSourceTag(Guid id, Guid deviceId, Guid filedId, string dataGroup, string tagId, string bindTagName)
        : base(id)
    {
        DeviceId = deviceId;
        FiledId = filedId;
        DataGroup = dataGroup;
        TagId = tagId;
        BindTagName = bindTagName;
    }

    public DeviceDataSourceTag SetDeviceId(Guid deviceId)
    {
        DeviceId = deviceId;
        return this;
    }

    /// <summary>
    /// Points the binding at another data-source tag.
    /// </summary>
    public DeviceDataSourceTag SetDataSourceTag(DataSourceTag dataSourceTag)
    {
        DataSourceTag = dataSourceTag;
        return this;
    }

    internal void SetTag(string dataGroup, string tagId, string bindTagName)
    {
        DataGroup = dataGroup;
        TagId = tagId;
        BindTagName = bindTagName;
    }

    /// <summary>
    /// Loads the navigation from the data-source tag store (null when that tag is gone); DataSourceTagId is kept.
    /// </summary>
    internal void LoadDataSourceTag(DataSourceTag dataSourceTag)
    {
        _dataSourceTag = dataSourceTag;
    }
}
