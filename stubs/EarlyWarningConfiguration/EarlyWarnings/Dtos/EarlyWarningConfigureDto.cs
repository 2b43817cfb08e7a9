// Stand-in for the maker's EarlyWarningConfiguration module (not available here): an early-warning rule.
using System;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;

/// <summary>预警配置</summary>
public class EarlyWarningConfigureDto : EntityDto<Guid>
{
    public string Name { get; set; }

    /// <summary>所属实体类型</summary>
    public string EntityTypeName { get; set; }

    /// <summary>所属实体Id（JSON 文本）</summary>
    public string EntityId { get; set; }

    /// <summary>预警条件表达式</summary>
    public string Condition { get; set; }
}
