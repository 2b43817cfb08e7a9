using Volo.Abp.Domain.Repositories;

namespace Jalrinix.EquipmentManagement.DataSources;

/// <summary>数据源仓储</summary>
public interface IDataSourceRepository : IRepository<DataSource, Guid>
{
}
