// Stand-in for the maker's EarlyWarningConfiguration module (not available here):
// create, change, delete, find and list early-warning rules of the current tenant, kept in EarlyWarningConfigureStore.
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.Exceptions;
using System.Threading.Tasks;
using Jalrinix.AbpExtensions.Query;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings;

public class EarlyWarningConfigureAppService : IEarlyWarningConfigureAppService, ITransientDependency
{
    private readonly EarlyWarningConfigureStore _store;
    private readonly ICurrentTenant _currentTenant;

    public EarlyWarningConfigureAppService(EarlyWarningConfigureStore store, ICurrentTenant currentTenant)
    {
        _store = store;
        _currentTenant = currentTenant;
    }

    public Task<EarlyWarningConfigureDto> FindAsync(string entityTypeName, string entityId, string name)
    {
        var rule = _store.GetAll(_currentTenant.Id).FirstOrDefault(x =>
            x.EntityTypeName == entityTypeName && x.EntityId == entityId && x.Name == name);
        return Task.FromResult(rule);
    }

    public Task<EarlyWarningConfigureDto> FindByIdAsync(Guid id)
    {
        return Task.FromResult(_store.Find(_currentTenant.Id, id));
    }

    public Task<EarlyWarningConfigureDto> CreateAsync(EarlyWarningConfigureCreateDto input)
    {
        Check.NotNull(input, nameof(input));
        Check.NotNullOrWhiteSpace(input.Name, nameof(input.Name));

        var rule = new EarlyWarningConfigureDto
        {
            Id = Guid.NewGuid(),
            Name = input.Name,
            EntityTypeName = input.EntityTypeName,
            EntityId = input.EntityId,
            Condition = input.Condition
        };
        _store.Insert(_currentTenant.Id, rule);
        return Task.FromResult(_store.Find(_currentTenant.Id, rule.Id));
    }

    public Task<EarlyWarningConfigureDto> UpdateAsync(Guid id, EarlyWarningConfigureUpdateDto input)
    {
        Check.NotNull(input, nameof(input));
        Check.NotNullOrWhiteSpace(input.Name, nameof(input.Name));

        var rule = _store.Find(_currentTenant.Id, id);
        if (rule == null)
        {
            throw new EntityNotFoundException(typeof(EarlyWarningConfigureDto), id);
        }

        rule.Name = input.Name;
        rule.Condition = input.Condition;
        if (!_store.Update(_currentTenant.Id, rule))
        {
            throw new EntityNotFoundException(typeof(EarlyWarningConfigureDto), id);
        }

        return Task.FromResult(_store.Find(_currentTenant.Id, id));
    }

    public Task DeleteAsync(Guid id)
    {
        _store.Delete(_currentTenant.Id, id);
        return Task.CompletedTask;
    }

    public Task<PagedResultDto<EarlyWarningConfigureDto>> GetListAsync(GetEarlyWarningConfigureRequestDto input)
    {
        input ??= new GetEarlyWarningConfigureRequestDto();
        var query = _store.GetAll(_currentTenant.Id).AsQueryable()
            .WhereIf(!string.IsNullOrEmpty(input.EntityTypeName), x => x.EntityTypeName == input.EntityTypeName)
            .WhereIf(!string.IsNullOrEmpty(input.EntityId), x => x.EntityId == input.EntityId);

        if (!string.IsNullOrWhiteSpace(input.Sorting))
        {
            try
            {
                query = query.OrderBy(input.Sorting);
            }
            catch (Exception ex) when (ex is ParseException || ex is InvalidOperationException)
            {
                throw new UserFriendlyException($"Invalid sorting: {input.Sorting}");
            }
        }

        return query.PageResult(input.SkipCount, input.MaxResultCount);
    }
}
