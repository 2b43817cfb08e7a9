// Stand-in for the ABP framework's entity base classes (Volo.Abp.Ddd.Domain is not served).
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Volo.Abp.Data;

namespace Volo.Abp.Domain.Entities;

/// <summary>
/// Entity and aggregate-root bases. Aggregates start with an empty extra-property bag and a new
/// random concurrency stamp, and their GetKeys returns the single Id.
/// </summary>
public interface IEntity
{
    object[] GetKeys();
}

public interface IEntity<TKey> : IEntity
{
    TKey Id { get; }
}

public interface IAggregateRoot : IEntity
{
}

public interface IAggregateRoot<TKey> : IEntity<TKey>, IAggregateRoot
{
}

public interface IHasConcurrencyStamp
{
    string ConcurrencyStamp { get; set; }
}

[Serializable]
public abstract class Entity : IEntity
{
    public abstract object[] GetKeys();

    /// <summary>
    /// Entity&lt;TKey&gt; does not override this, so an entity with Id 5 prints as "Keys = 5" here,
    /// where ABP's Entity&lt;TKey&gt; prints "Id = 5".
    /// </summary>
    public override string ToString() => $"[ENTITY: {GetType().Name}] Keys = {string.Join(", ", GetKeys())}";
}

[Serializable]
public abstract class Entity<TKey> : Entity, IEntity<TKey>
{
    public virtual TKey Id { get; protected set; } = default!;

    protected Entity()
    {
    }

    protected Entity(TKey id)
    {
        Id = id;
    }

    public override object[] GetKeys() => new object[] { Id! };
}

[Serializable]
public abstract class AggregateRoot<TKey> : Entity<TKey>, IAggregateRoot<TKey>, IHasExtraProperties, IHasConcurrencyStamp
{
    [JsonInclude]
    public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; } = new ExtraPropertyDictionary();

    public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");

    protected AggregateRoot()
    {
    }

    protected AggregateRoot(TKey id) : base(id)
    {
    }

    public object GetProperty(string name, object defaultValue = null) => ExtraProperties.GetValueOrDefault(name) ?? defaultValue;

    public TProperty GetProperty<TProperty>(string name, TProperty defaultValue = default) =>
        ExtraPropertyDictionary.ConvertValue(ExtraProperties.GetValueOrDefault(name), defaultValue);

    public AggregateRoot<TKey> SetProperty(string name, object value)
    {
        ExtraProperties[name] = value;
        return this;
    }

    public bool HasProperty(string name) => ExtraProperties.ContainsKey(name);

    public AggregateRoot<TKey> RemoveProperty(string name)
    {
        ExtraProperties.Remove(name);
        return this;
    }
}

/// <summary>Thrown when a repository's GetAsync finds no entity; the host answers 404.</summary>
public class EntityNotFoundException : AbpException
{
    public Type EntityType { get; set; }

    public object Id { get; set; }

    public EntityNotFoundException()
    {
    }

    public EntityNotFoundException(Type entityType, object id = null)
        : base(id == null
            ? $"There is no such an entity. Entity type: {entityType.FullName}"
            : $"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
    {
        EntityType = entityType;
        Id = id;
    }

    public EntityNotFoundException(string message) : base(message)
    {
    }
}
