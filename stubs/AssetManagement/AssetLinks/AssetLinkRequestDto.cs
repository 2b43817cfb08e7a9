// Stand-in for the maker's AssetManagement module (Jalrinix.AssetManagement, not available here):
// the request the asset service sends when assets are linked to another module (here: devices).
using System;
using System.Collections.Generic;

namespace Jalrinix.AssetManagement.AssetLinks;

/// <summary>资产关联请求</summary>
public class AssetLinkRequestDto
{
    public Dictionary<string, string> ExtraProperties { get; set; } = new();

    /// <summary>The assets to link.</summary>
    public List<AssetLinkDataDto> Data { get; set; } = new();
}

/// <summary>关联的资产</summary>
public class AssetLinkDataDto
{
    /// <summary>资产Id</summary>
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string DeviceCode { get; set; }

    /// <summary>序号</summary>
    public int? Sequence { get; set; }

    /// <summary>规格型号</summary>
    public string Specification { get; set; }

    public Guid? ManageOrganizationUnitId { get; set; }
}
