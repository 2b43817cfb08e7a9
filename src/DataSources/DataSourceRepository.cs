/*
 * Serves IDataSourceRepository with only the inherited in-memory operations; ITransientDependency
 * has ABP register it, so each resolution gets a new instance.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.InMemory;

namespace Jalrinix.EquipmentManagement.DataSources;

/// <summary>数据源仓储, on the in-memory store.</summary>
public class DataSourceRepository : InMemoryRepository<DataSource, Guid>, IDataSourceRepository, ITransientDependency
{
    public DataSourceRepository(IAbpLazyServiceProvider lazyServiceProvider)
        : base(lazyServiceProvider)
    {
    }
}
