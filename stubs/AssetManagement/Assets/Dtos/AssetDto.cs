// Stand-in for the maker's AssetManagement module (Jalrinix.AssetManagement, not available here): an asset as its app service returns it.
using System;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.AssetManagement.Assets.Dtos;

/// <summary>资产</summary>
public class AssetDto : EntityDto<Guid>
{
    /// <summary>资产编码</summary>
    public string Code { get; set; }

    /// <summary>资产名称</summary>
    public string Name { get; set; }
}
