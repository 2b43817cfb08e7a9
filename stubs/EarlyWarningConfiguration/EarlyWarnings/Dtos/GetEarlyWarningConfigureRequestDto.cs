// Stand-in for the maker's EarlyWarningConfiguration module (not available here): list request.
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;

public class GetEarlyWarningConfigureRequestDto : PagedAndSortedResultRequestDto
{
    /// <summary>Only rules of this entity type (all when empty).</summary>
    public string EntityTypeName { get; set; }

    /// <summary>Only rules of this entity id, compared as text (all when empty).</summary>
    public string EntityId { get; set; }
}
