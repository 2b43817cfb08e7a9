// Stand-in for the maker's AssetManagement module (Jalrinix.AssetManagement, not available here): request for several assets by id.
using System;
using System.Collections.Generic;

namespace Jalrinix.AssetManagement.Assets.Dtos;

/// <summary>按Id批量获取资产</summary>
public class GetAssetsByIdsRequestDto
{
    public List<Guid> Ids { get; set; } = new();
}
