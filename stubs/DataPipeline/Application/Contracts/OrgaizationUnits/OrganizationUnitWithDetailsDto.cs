// Stand-in for the maker's DataPipeline organisation-unit service (not available here): one organisation unit.
using System;
using Volo.Abp.Application.Dtos;

namespace DataPipeline.Application.Contracts.OrgaizationUnits;

/// <summary>组织机构</summary>
public class OrganizationUnitWithDetailsDto : EntityDto<Guid>
{
    /// <summary>上级组织机构，根为 null</summary>
    public Guid? ParentId { get; set; }

    public string Code { get; set; }

    public string DisplayName { get; set; }
}
