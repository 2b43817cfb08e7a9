using Jalrinix.EquipmentManagement.DataSources.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.DataSources;

/// <summary>数据源服务</summary>
public interface IDataSourceAppService
    : ICrudAppService<DataSourceDto, Guid, GetDataSourceRequestDto, DataSourceCreateDto, DataSourceUpdateDto>
{
}
