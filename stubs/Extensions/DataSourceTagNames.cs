// Stand-in for the maker's shared extensions library (Jalrinix.Extensions, not available here):
// the names a data-source tag is known by, matched by the specifications in DataSourceTagNamesSpecificationExtensions.
using System;
using System.Collections.Generic;

namespace Jalrinix.Extensions;

/// <summary>数据源点位名称</summary>
public class DataSourceTagNames
{
    /// <summary>Every name of the tag (e.g. tag id, bound name, tag name).</summary>
    public List<string> Names { get; set; } = new();

    /// <summary>关联分类Id</summary>
    public Guid? RelatedTaxonId { get; set; }
}
