// Stand-in for the maker's Basals module (base data / data dictionary, not available here): one base-data entry.
using System;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Basals.BaseDatas.Dtos;

/// <summary>基础数据</summary>
public class BaseDataDto : EntityDto<Guid>
{
    /// <summary>分类，例如 DeviceState</summary>
    public string Category { get; set; }

    public string Name { get; set; }
}
