using Volo.Abp.Domain.Repositories;

namespace Jalrinix.EquipmentManagement.DataSources;

/// <summary>数据源标签仓储</summary>
public interface IDataSourceTagRepository : IRepository<DataSourceTag, Guid>
{
}
