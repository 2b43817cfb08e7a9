// Stand-in for the maker's AssetManagement module (Jalrinix.AssetManagement, not available here): the asset service as this module calls it.
using System;
using System.Threading.Tasks;
using Jalrinix.AssetManagement.Assets.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.AssetManagement.Assets;

/// <summary>资产服务</summary>
public interface IAssetAppService
{
    /// <summary>Gets one asset; an unknown id throws EntityNotFoundException.</summary>
    Task<AssetDto> GetAsync(Guid id);

    /// <summary>Gets the assets whose ids are listed; unknown ids are left out.</summary>
    Task<ListResultDto<AssetDto>> GetAssetsByIdsAsync(GetAssetsByIdsRequestDto input);
}
