// Stand-in for the maker's Basals module (base data / data dictionary, not available here): the base-data service as this module calls it.
using System;
using System.Threading.Tasks;
using Jalrinix.Basals.BaseDatas.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Basals.BaseDatas;

/// <summary>基础数据服务</summary>
public interface IBaseDataAppService
{
    /// <summary>The entry with this id, or null.</summary>
    Task<BaseDataDto> FindAsync(Guid id);

    /// <summary>The entries of one category, in the order of the data file.</summary>
    Task<ListResultDto<BaseDataDto>> GetListByCategoryAsync(GetListByCategoryInput input);
}
