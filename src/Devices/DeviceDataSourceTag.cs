/*
 * Entity binding one extend property of a device, by FiledId, to a realtime point given by data
 * group and tag id, with an optional link to a data-source tag. The link is kept both as a stored
 * DataSourceTagId and as a loaded DataSourceTag. The property setter and SetDataSourceTag change
 * both together, while LoadDataSourceTag fills only the object, so a repository can attach it
 * after a read without touching the id.
 */
using Jalrinix.EquipmentManagement.DataSources;
using Jalrinix.Extensions;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.EquipmentManagement.Devices;

public class DeviceDataSourceTag : Entity<Guid>, IHasCreationTime
{
    private DataSourceTag _dataSourceTag;

    public Guid DeviceId { get; private set; }

    /// <summary>Id of the device's extend property the tag is bound to.</summary>
    public Guid FiledId { get; private set; }

    /// <summary>数据分组</summary>
    public string DataGroup { get; private set; }

    /// <summary>点位 id</summary>
    public string TagId { get; private set; }

    /// <summary>点位名称</summary>
    public string BindTagName { get; private set; }

    /// <summary>Set by the repository when the tag is stored.</summary>
    public DateTime CreationTime { get; protected set; }

    public Guid? DataSourceTagId { get; private set; }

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
    /// Built anew on each read; empty names are dropped and repeats removed case-sensitively, e.g.
    /// TagId "T1", BindTagName "T1" and tag name "Pump" give ["T1", "Pump"].
    /// </summary>
    public DataSourceTagNames DataSourceTagNames
    {
        get => new()
        {
            Names = new[] { TagId, BindTagName, DataSourceTag?.Name }.Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList(),
            RelatedTaxonId = DataSourceTag?.RelatedTaxonId
        };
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

    /// <summary>Points the binding at another data-source tag.</summary>
    public DeviceDataSourceTag SetDataSourceTag(DataSourceTag dataSourceTag)
    {
        DataSourceTag = dataSourceTag;
        return this;
    }

    /// <summary>
    /// Internal, so only this assembly can re-point the binding; the data-source tag link is left
    /// as it was.
    /// </summary>
    internal void SetTag(string dataGroup, string tagId, string bindTagName)
    {
        DataGroup = dataGroup;
        TagId = tagId;
        BindTagName = bindTagName;
    }

    /// <summary>
    /// Passing null clears the loaded object but keeps DataSourceTagId.
    /// </summary>
    internal void LoadDataSourceTag(DataSourceTag dataSourceTag)
    {
        _dataSourceTag = dataSourceTag;
    }
}
