// Stand-in for the maker's RealtimeStorage module (realtime tag storage, not available here):
// where a realtime value of a device property is read: the data-source tag bound to the property.
using System;

namespace Jalrinix.RealtimeStorage;

/// <summary>实时点位访问信息</summary>
public class RealtimeTagAccess
{
    /// <summary>属性Id</summary>
    public Guid PropertyId { get; set; }

    /// <summary>属性字段名</summary>
    public string FieldName { get; set; }

    /// <summary>数据源点位</summary>
    public string TagId { get; set; }

    /// <summary>数据分组</summary>
    public string DataGroup { get; set; }
}
