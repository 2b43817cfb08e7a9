// Stand-in for the ABP framework's application DTO bases (Volo.Abp.Ddd.Application.Contracts is not served).
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.ObjectExtending;

namespace Volo.Abp.Application.Dtos;

public interface IEntityDto
{
}

public interface IEntityDto<TKey> : IEntityDto
{
    TKey Id { get; set; }
}

[Serializable]
public abstract class EntityDto : IEntityDto
{
    public override string ToString() => $"[DTO: {GetType().Name}]";
}

[Serializable]
public abstract class EntityDto<TKey> : EntityDto, IEntityDto<TKey>
{
    public TKey Id { get; set; } = default!;

    public override string ToString() => $"[DTO: {GetType().Name}] Id = {Id}";
}

[Serializable]
public abstract class CreationAuditedEntityDto<TKey> : EntityDto<TKey>
{
    public DateTime CreationTime { get; set; }
    public Guid? CreatorId { get; set; }
}

[Serializable]
public abstract class AuditedEntityDto<TKey> : CreationAuditedEntityDto<TKey>
{
    public DateTime? LastModificationTime { get; set; }
    public Guid? LastModifierId { get; set; }
}

[Serializable]
public abstract class FullAuditedEntityDto<TKey> : AuditedEntityDto<TKey>
{
    public bool IsDeleted { get; set; }
    public Guid? DeleterId { get; set; }
    public DateTime? DeletionTime { get; set; }
}

/// <summary>
/// This stub has no ToString override here, so ToString gives the default type name. ABP's class
/// prints "[DTO: Name] Id = …" like EntityDto&lt;TKey&gt;.
/// </summary>
[Serializable]
public abstract class ExtensibleEntityDto<TKey> : ExtensibleObject, IEntityDto<TKey>
{
    public TKey Id { get; set; } = default!;
}

[Serializable]
public abstract class ExtensibleCreationAuditedEntityDto<TKey> : ExtensibleEntityDto<TKey>
{
    public DateTime CreationTime { get; set; }
    public Guid? CreatorId { get; set; }
}

[Serializable]
public abstract class ExtensibleAuditedEntityDto<TKey> : ExtensibleCreationAuditedEntityDto<TKey>
{
    public DateTime? LastModificationTime { get; set; }
    public Guid? LastModifierId { get; set; }
}

[Serializable]
public abstract class ExtensibleFullAuditedEntityDto<TKey> : ExtensibleAuditedEntityDto<TKey>
{
    public bool IsDeleted { get; set; }
    public Guid? DeleterId { get; set; }
    public DateTime? DeletionTime { get; set; }
}

public interface IListResult<T>
{
    IReadOnlyList<T> Items { get; set; }
}

public interface IHasTotalCount
{
    long TotalCount { get; set; }
}

public interface IPagedResult<T> : IListResult<T>, IHasTotalCount
{
}

[Serializable]
public class ListResultDto<T> : IListResult<T>
{
    private IReadOnlyList<T> _items;

    public IReadOnlyList<T> Items
    {
        get => _items ??= new List<T>();
        set => _items = value;
    }

    public ListResultDto()
    {
    }

    public ListResultDto(IReadOnlyList<T> items)
    {
        Items = items;
    }
}

[Serializable]
public class PagedResultDto<T> : ListResultDto<T>, IPagedResult<T>
{
    public long TotalCount { get; set; }

    public PagedResultDto()
    {
    }

    public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
    {
        TotalCount = totalCount;
    }
}

public interface ILimitedResultRequest
{
    int MaxResultCount { get; set; }
}

public interface IPagedResultRequest : ILimitedResultRequest
{
    int SkipCount { get; set; }
}

public interface ISortedResultRequest
{
    string Sorting { get; set; }
}

public interface IPagedAndSortedResultRequest : IPagedResultRequest, ISortedResultRequest
{
}

[Serializable]
public class LimitedResultRequestDto : ILimitedResultRequest
{
    /// <summary>
    /// ABP's class also rejects a MaxResultCount above MaxMaxResultCount (1000 by default) during
    /// validation. This stub has only the Range check.
    /// </summary>
    public static int DefaultMaxResultCount { get; set; } = 10;

    [Range(1, int.MaxValue)]
    public virtual int MaxResultCount { get; set; } = DefaultMaxResultCount;
}

[Serializable]
public class PagedResultRequestDto : LimitedResultRequestDto, IPagedResultRequest
{
    [Range(0, int.MaxValue)]
    public virtual int SkipCount { get; set; }
}

[Serializable]
public class PagedAndSortedResultRequestDto : PagedResultRequestDto, IPagedAndSortedResultRequest
{
    public virtual string Sorting { get; set; }
}
