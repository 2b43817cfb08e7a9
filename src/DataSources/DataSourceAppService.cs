/*
 * Exposes create, read, update, delete and paged listing of DataSource records keyed by Guid, all
 * inherited from the ABP CrudAppService base, to authenticated callers only.
 */
using System;
using Jalrinix.EquipmentManagement.DataSources.Dtos;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.DataSources
{
    /// <summary>
    /// 数据源服务.
    /// </summary>
    [Authorize]
    public class DataSourceAppService
        : CrudAppService<DataSource, DataSourceDto, Guid, GetDataSourceRequestDto, DataSourceCreateDto, DataSourceUpdateDto>, IDataSourceAppService
    {
        /// <summary>
        /// Typed repository; it is the same instance handed to the base constructor.
        /// </summary>
        private readonly IDataSourceRepository _dataSourceRepository;

        public DataSourceAppService(IDataSourceRepository repository)
            : base(repository)
        {
            _dataSourceRepository = repository;
        }
    }
}
