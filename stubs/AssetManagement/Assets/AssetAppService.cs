// Stand-in for the maker's AssetManagement module (Jalrinix.AssetManagement, not available here):
// serves the assets listed in stubs/data/assets.json (read on each call).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.AssetManagement.Assets.Dtos;
using StubData;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.AssetManagement.Assets;

public class AssetAppService : IAssetAppService, ITransientDependency
{
    public const string DataFileName = "assets";

    public Task<AssetDto> GetAsync(Guid id)
    {
        var asset = ReadAssets().FirstOrDefault(x => x.Id == id);
        if (asset == null)
        {
            throw new EntityNotFoundException(typeof(AssetDto), id);
        }

        return Task.FromResult(asset);
    }

    public Task<ListResultDto<AssetDto>> GetAssetsByIdsAsync(GetAssetsByIdsRequestDto input)
    {
        var ids = new HashSet<Guid>(input?.Ids ?? new List<Guid>());
        var assets = ids.Count == 0
            ? new List<AssetDto>()
            : ReadAssets().Where(x => ids.Contains(x.Id)).ToList();
        return Task.FromResult(new ListResultDto<AssetDto>(assets));
    }

    private static List<AssetDto> ReadAssets()
    {
        return JsonDataFile.ReadList<AssetDto>(DataFileName);
    }
}
