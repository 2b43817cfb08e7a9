// Stand-in for the ABP framework's database side (no EF Core / database here): one in-memory set per entity
// type for the life of the process; an aggregate's child collections and the child's set are one store.
// A set starts with the rows of stubs/data/db/<entity class name>.json when that file exists: rows that
// systems outside this module write.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StubData;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories.InMemory;

public class InMemoryDataStore : ISingletonDependency
{
    private static readonly ConcurrentDictionary<Type, (PropertyInfo Collection, Type ElementType)[]> ChildCollections = new();

    private readonly object _lock = new();
    private readonly Dictionary<Type, List<object>> _sets = new();

    public List<TEntity> GetAll<TEntity>() where TEntity : class
    {
        lock (_lock)
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var result = new List<TEntity>();
            foreach (var item in Set(typeof(TEntity)).OfType<TEntity>())
            {
                if (seen.Add(item)) result.Add(item);
            }
            foreach (var (parentType, parents) in _sets.ToList())
            {
                foreach (var (collection, elementType) in GetChildCollections(parentType))
                {
                    if (!typeof(TEntity).IsAssignableFrom(elementType) && !elementType.IsAssignableFrom(typeof(TEntity)))
                    {
                        continue;
                    }
                    foreach (var parent in parents)
                    {
                        if (collection.GetValue(parent) is IEnumerable children)
                        {
                            foreach (var child in children.OfType<TEntity>().ToList())
                            {
                                if (seen.Add(child)) result.Add(child);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }

    public bool Contains<TEntity>(TEntity entity) where TEntity : class => GetAll<TEntity>().Contains(entity, ReferenceEqualityComparer.Instance);

    /// <summary>Adds the entity to its parent's collection when it has one, else to its own set.</summary>
    public void Add<TEntity>(TEntity entity) where TEntity : class
    {
        lock (_lock)
        {
            if (!TryAttachToParent(entity) && !Set(typeof(TEntity)).Contains(entity))
            {
                Set(typeof(TEntity)).Add(entity);
            }
            AdoptStandaloneChildren(entity);
        }
    }

    public void Refresh<TEntity>(TEntity entity) where TEntity : class
    {
        lock (_lock)
        {
            AdoptStandaloneChildren(entity);
        }
    }

    /// <summary>Removes the entity from its own set and from every parent collection holding it.</summary>
    public void Remove<TEntity>(TEntity entity) where TEntity : class
    {
        lock (_lock)
        {
            Set(typeof(TEntity)).Remove(entity);
            foreach (var (parentType, parents) in _sets.ToList())
            {
                foreach (var (collection, elementType) in GetChildCollections(parentType).Where(c => c.ElementType.IsInstanceOfType(entity)))
                {
                    foreach (var parent in parents)
                    {
                        if (collection.GetValue(parent) is IList list)
                        {
                            list.Remove(entity);
                        }
                        else if (collection.GetValue(parent) is { } coll)
                        {
                            coll.GetType().GetMethod("Remove", new[] { elementType })?.Invoke(coll, new[] { entity });
                        }
                    }
                }
            }
        }
    }

    /// <summary>Keeps the entity in its own set only (used for soft-deleted children).</summary>
    public void Detach<TEntity>(TEntity entity) where TEntity : class
    {
        lock (_lock)
        {
            Remove(entity);
            Set(typeof(TEntity)).Add(entity);
        }
    }

    public IEnumerable<object> GetChildren(object parent) =>
        GetChildCollections(parent.GetType())
            .SelectMany(c => (c.Collection.GetValue(parent) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>());

    private List<object> Set(Type type)
    {
        if (!_sets.TryGetValue(type, out var set))
        {
            _sets[type] = set = ReadSeedRows(type);
        }
        return set;
    }

    private static List<object> ReadSeedRows(Type type)
    {
        var path = JsonDataFile.PathOf("db/" + type.Name);
        if (!File.Exists(path))
        {
            return new List<object>();
        }
        var settings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new NonPublicSetterContractResolver()
        };
        var rows = (IEnumerable)JsonConvert.DeserializeObject(File.ReadAllText(path), typeof(List<>).MakeGenericType(type), settings);
        return rows.Cast<object>().ToList();
    }

    /// <summary>Sets properties through their non-public setters too, as an ORM does.</summary>
    private class NonPublicSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.Writable |= member is PropertyInfo { SetMethod: not null };
            return property;
        }
    }

    private bool TryAttachToParent(object child)
    {
        foreach (var (parentType, parents) in _sets)
        {
            foreach (var (collection, elementType) in GetChildCollections(parentType))
            {
                if (!elementType.IsInstanceOfType(child))
                {
                    continue;
                }
                var parentId = GetParentId(child, parentType);
                if (parentId == null)
                {
                    continue;
                }
                var parent = parents.FirstOrDefault(p => parentId.Equals(GetId(p)));
                if (parent != null && collection.GetValue(parent) is { } coll)
                {
                    AddToCollection(coll, elementType, child);
                    return true;
                }
            }
        }
        return false;
    }

    private void AdoptStandaloneChildren(object parent)
    {
        var parentId = GetId(parent);
        if (parentId == null)
        {
            return;
        }
        foreach (var (collection, elementType) in GetChildCollections(parent.GetType()))
        {
            if (collection.GetValue(parent) is not { } coll)
            {
                continue;
            }
            foreach (var (setType, set) in _sets.Where(s => elementType.IsAssignableFrom(s.Key)).ToList())
            {
                foreach (var child in set.Where(c => parentId.Equals(GetParentId(c, parent.GetType())) && !IsDeleted(c)).ToList())
                {
                    set.Remove(child);
                    AddToCollection(coll, elementType, child);
                }
            }
        }
    }

    private static void AddToCollection(object collection, Type elementType, object child)
    {
        if (collection is IList list)
        {
            if (!list.Contains(child)) list.Add(child);
            return;
        }
        var contains = (bool)(collection.GetType().GetMethod("Contains", new[] { elementType })?.Invoke(collection, new[] { child }) ?? false);
        if (!contains)
        {
            collection.GetType().GetMethod("Add", new[] { elementType })?.Invoke(collection, new[] { child });
        }
    }

    private static bool IsDeleted(object entity) => entity is ISoftDelete { IsDeleted: true };

    private static object GetId(object entity) => entity.GetType().GetProperty("Id")?.GetValue(entity);

    private static object GetParentId(object child, Type parentType)
    {
        var value = child.GetType().GetProperty(parentType.Name + "Id")?.GetValue(child);
        return value is Guid g && g == Guid.Empty ? null : value;
    }

    private static (PropertyInfo Collection, Type ElementType)[] GetChildCollections(Type parentType) =>
        ChildCollections.GetOrAdd(parentType, type => type
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.PropertyType != typeof(string) && p.GetIndexParameters().Length == 0)
            .Select(p => (p, GetElementType(p.PropertyType)))
            .Where(x => x.Item2 != null && typeof(IEntity).IsAssignableFrom(x.Item2)
                        && typeof(IEnumerable<>).MakeGenericType(x.Item2).IsAssignableFrom(x.p.PropertyType)
                        && x.Item2.GetProperty(type.Name + "Id") != null)
            .ToArray());

    private static Type GetElementType(Type type) =>
        type.IsGenericType && type.GetGenericArguments().Length == 1 ? type.GetGenericArguments()[0]
        : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
}
