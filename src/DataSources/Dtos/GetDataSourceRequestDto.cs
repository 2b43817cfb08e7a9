using Volo.Abp.Application.Dtos;

namespace Jalrinix.EquipmentManagement.DataSources.Dtos;

/// <summary>分页获取数据源</summary>
public class GetDataSourceRequestDto : PagedAndSortedResultRequestDto
{
}
