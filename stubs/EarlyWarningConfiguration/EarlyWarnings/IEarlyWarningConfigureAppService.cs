// Stand-in for the maker's EarlyWarningConfiguration module (not available here): the rule service as this module calls it.
using System;
using System.Threading.Tasks;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings;

/// <summary>预警配置服务</summary>
public interface IEarlyWarningConfigureAppService
{
    /// <summary>The rule of that entity with that name, or null.</summary>
    Task<EarlyWarningConfigureDto> FindAsync(string entityTypeName, string entityId, string name);

    /// <summary>The rule with that id, or null.</summary>
    Task<EarlyWarningConfigureDto> FindByIdAsync(Guid id);

    Task<EarlyWarningConfigureDto> CreateAsync(EarlyWarningConfigureCreateDto input);

    /// <summary>Changes name and condition; an unknown id throws EntityNotFoundException.</summary>
    Task<EarlyWarningConfigureDto> UpdateAsync(Guid id, EarlyWarningConfigureUpdateDto input);

    /// <summary>Deletes the rule; an unknown id does nothing.</summary>
    Task DeleteAsync(Guid id);

    Task<PagedResultDto<EarlyWarningConfigureDto>> GetListAsync(GetEarlyWarningConfigureRequestDto input);
}
