// Stand-in for the maker's AssetManagement module (Jalrinix.AssetManagement, not available here):
// what a linked module answers to an asset link request.
using System;
using System.Collections.Generic;

namespace Jalrinix.AssetManagement.AssetLinks;

/// <summary>资产关联结果</summary>
public class AssetLinkResult
{
    public bool Success { get; set; }

    public string Message { get; set; }

    public List<AssetLinkResultData> Data { get; set; }

    public AssetLinkResult(bool success, string message, List<AssetLinkResultData> data)
    {
        Success = success;
        Message = message;
        Data = data ?? new List<AssetLinkResultData>();
    }
}

/// <summary>单个资产的关联结果</summary>
public class AssetLinkResultData
{
    public Guid AssetId { get; set; }

    /// <summary>Key of the record created for the asset (here the device id).</summary>
    public string DataKey { get; set; }

    public string Remark { get; set; }
}
