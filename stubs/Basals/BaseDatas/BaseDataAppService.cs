// Stand-in for the maker's Basals module (base data / data dictionary, not available here):
// serves the entries of stubs/data/base-data.json (read on each call).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.Basals.BaseDatas.Dtos;
using StubData;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.Basals.BaseDatas;

public class BaseDataAppService : IBaseDataAppService, ITransientDependency
{
    public const string DataFileName = "base-data";

    public Task<BaseDataDto> FindAsync(Guid id)
    {
        return Task.FromResult(ReadAll().FirstOrDefault(x => x.Id == id));
    }

    public Task<ListResultDto<BaseDataDto>> GetListByCategoryAsync(GetListByCategoryInput input)
    {
        var category = input?.Category;
        var items = string.IsNullOrWhiteSpace(category)
            ? new List<BaseDataDto>()
            : ReadAll().Where(x => string.Equals(x.Category, category, StringComparison.OrdinalIgnoreCase)).ToList();
        return Task.FromResult(new ListResultDto<BaseDataDto>(items));
    }

    private static List<BaseDataDto> ReadAll()
    {
        return JsonDataFile.ReadList<BaseDataDto>(DataFileName);
    }
}
