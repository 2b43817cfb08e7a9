// Stand-in for the ABP framework's CRUD application service (Volo.Abp.Ddd.Application is not served).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.InMemory;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Application.Services;

/// <summary>
/// Generic CRUD contracts and abstract base services. Get, create and update load or map the entity
/// through the repository and ObjectMapper and return a DTO. The list call counts the filtered
/// query before sorting and paging it. The shorter generic forms only fill type slots with the DTO
/// or create-input type. Policy checks here only test that a user is signed in, not that a
/// permission is granted.
/// </summary>
public interface ICrudAppService<TGetOutputDto, TGetListOutputDto, in TKey, in TGetListInput, in TCreateInput, in TUpdateInput>
    : IApplicationService
{
    Task<TGetOutputDto> GetAsync(TKey id);

    Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input);

    Task<TGetOutputDto> CreateAsync(TCreateInput input);

    Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input);

    Task DeleteAsync(TKey id);
}

public interface ICrudAppService<TEntityDto, in TKey, in TGetListInput, in TCreateInput, in TUpdateInput>
    : ICrudAppService<TEntityDto, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
{
}

public interface ICrudAppService<TEntityDto, in TKey, in TGetListInput, in TCreateInput>
    : ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TCreateInput>
{
}

public interface ICrudAppService<TEntityDto, in TKey, in TGetListInput>
    : ICrudAppService<TEntityDto, TKey, TGetListInput, TEntityDto>
{
}

public interface ICrudAppService<TEntityDto, in TKey>
    : ICrudAppService<TEntityDto, TKey, PagedAndSortedResultRequestDto>
{
}

public abstract class CrudAppService<TEntity, TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    : ApplicationService, ICrudAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    where TEntity : class, IEntity<TKey>
{
    protected IRepository<TEntity, TKey> Repository { get; }

    protected virtual string GetPolicyName { get; set; }
    protected virtual string GetListPolicyName { get; set; }
    protected virtual string CreatePolicyName { get; set; }
    protected virtual string UpdatePolicyName { get; set; }
    protected virtual string DeletePolicyName { get; set; }

    protected CrudAppService(IRepository<TEntity, TKey> repository)
    {
        Repository = repository;
    }

    public virtual async Task<TGetOutputDto> GetAsync(TKey id)
    {
        await CheckPolicyAsync(GetPolicyName);
        var entity = await GetEntityByIdAsync(id);
        return await MapToGetOutputDtoAsync(entity);
    }

    public virtual async Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input)
    {
        await CheckPolicyAsync(GetListPolicyName);
        var query = await CreateFilteredQueryAsync(input);
        var totalCount = query.LongCount();
        query = ApplyPaging(ApplySorting(query, input), input);
        var entities = query.ToList();
        return new PagedResultDto<TGetListOutputDto>(totalCount, await MapToGetListOutputDtosAsync(entities));
    }

    public virtual async Task<TGetOutputDto> CreateAsync(TCreateInput input)
    {
        await CheckPolicyAsync(CreatePolicyName);
        var entity = await CreateEntityAsync(input);
        await Repository.InsertAsync(entity, autoSave: true);
        return await MapToGetOutputDtoAsync(entity);
    }

    public virtual async Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input)
    {
        await CheckPolicyAsync(UpdatePolicyName);
        var entity = await GetEntityByIdAsync(id);
        await UpdateEntityAsync(input, entity);
        await Repository.UpdateAsync(entity, autoSave: true);
        return await MapToGetOutputDtoAsync(entity);
    }

    public virtual async Task DeleteAsync(TKey id)
    {
        await CheckPolicyAsync(DeletePolicyName);
        await DeleteByIdAsync(id);
    }

    /// <summary>Maps the create input to a new entity (Id and tenant filled in).</summary>
    public virtual async Task<TEntity> CreateEntityAsync(TCreateInput createInput)
    {
        var entity = await MapToEntityAsync(createInput);
        TryToSetTenantId(entity);
        return entity;
    }

    /// <summary>Maps the update input onto the entity.</summary>
    public virtual async Task UpdateEntityAsync(TUpdateInput updateInput, TEntity entity)
    {
        await MapToEntityAsync(updateInput, entity);
    }

    protected virtual Task DeleteByIdAsync(TKey id) => Repository.DeleteAsync(id);

    protected virtual Task<TEntity> GetEntityByIdAsync(TKey id) => Repository.GetAsync(id);

    protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => Repository.GetQueryableAsync();

    protected virtual IQueryable<TEntity> ApplySorting(IQueryable<TEntity> query, TGetListInput input)
    {
        if (input is ISortedResultRequest sorted && !string.IsNullOrWhiteSpace(sorted.Sorting))
        {
            return query.OrderBy(sorted.Sorting);
        }
        if (input is ILimitedResultRequest)
        {
            return typeof(TEntity).GetProperty("CreationTime") != null
                ? query.OrderBy("CreationTime desc")
                : query.OrderBy("Id desc");
        }
        return query;
    }

    protected virtual IQueryable<TEntity> ApplyPaging(IQueryable<TEntity> query, TGetListInput input) =>
        input switch
        {
            IPagedResultRequest paged => query.PageBy(paged.SkipCount, paged.MaxResultCount),
            ILimitedResultRequest limited => query.Take(limited.MaxResultCount),
            _ => query
        };

    protected virtual Task<TGetOutputDto> MapToGetOutputDtoAsync(TEntity entity) =>
        Task.FromResult(ObjectMapper.Map<TEntity, TGetOutputDto>(entity));

    protected virtual async Task<List<TGetListOutputDto>> MapToGetListOutputDtosAsync(List<TEntity> entities)
    {
        var dtos = new List<TGetListOutputDto>();
        foreach (var entity in entities)
        {
            dtos.Add(await MapToGetListOutputDtoAsync(entity));
        }
        return dtos;
    }

    protected virtual Task<TGetListOutputDto> MapToGetListOutputDtoAsync(TEntity entity) =>
        Task.FromResult(ObjectMapper.Map<TEntity, TGetListOutputDto>(entity));

    protected virtual Task<TEntity> MapToEntityAsync(TCreateInput createInput)
    {
        var entity = ObjectMapper.Map<TCreateInput, TEntity>(createInput);
        if (entity is IEntity<Guid> { Id: var id } && id == Guid.Empty)
        {
            EntityMember.SetIfExists(entity, nameof(IEntity<Guid>.Id), GuidGenerator.Create());
        }
        return Task.FromResult(entity);
    }

    protected virtual Task MapToEntityAsync(TUpdateInput updateInput, TEntity entity)
    {
        ObjectMapper.Map(updateInput, entity);
        return Task.CompletedTask;
    }

    protected virtual void TryToSetTenantId(TEntity entity)
    {
        if (entity is IMultiTenant { TenantId: null } && CurrentTenant.Id != null)
        {
            EntityMember.SetIfExists(entity, nameof(IMultiTenant.TenantId), CurrentTenant.Id);
        }
    }

    /// <summary>Any permission is granted to a signed-in user (no permission store here).</summary>
    protected virtual Task CheckPolicyAsync(string policyName)
    {
        // ABP asks the authorization service whether the named permission is granted. This stub
        // lets any authenticated user through and throws only for an anonymous caller. A null or
        // empty policy name skips the check in both.
        if (!string.IsNullOrEmpty(policyName) && !CurrentUser.IsAuthenticated)
        {
            throw new AbpAuthorizationException($"Authorization failed! Given policy has not granted: {policyName}");
        }
        return Task.CompletedTask;
    }
}

public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    : CrudAppService<TEntity, TEntityDto, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    where TEntity : class, IEntity<TKey>
{
    protected CrudAppService(IRepository<TEntity, TKey> repository) : base(repository)
    {
    }

    protected override Task<TEntityDto> MapToGetListOutputDtoAsync(TEntity entity) => MapToGetOutputDtoAsync(entity);
}

public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput>
    : CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TCreateInput>
    where TEntity : class, IEntity<TKey>
{
    protected CrudAppService(IRepository<TEntity, TKey> repository) : base(repository)
    {
    }
}

public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput>
    : CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TEntityDto>
    where TEntity : class, IEntity<TKey>
{
    protected CrudAppService(IRepository<TEntity, TKey> repository) : base(repository)
    {
    }
}

public abstract class CrudAppService<TEntity, TEntityDto, TKey>
    : CrudAppService<TEntity, TEntityDto, TKey, PagedAndSortedResultRequestDto>
    where TEntity : class, IEntity<TKey>
{
    protected CrudAppService(IRepository<TEntity, TKey> repository) : base(repository)
    {
    }
}
