// Stand-in for the ABP framework's entity event payloads (Volo.Abp.Ddd.Domain is not served).
using System;

namespace Volo.Abp.Domain.Entities.Events;

[Serializable]
public class EntityEventData<TEntity>
{
    public TEntity Entity { get; }

    public EntityEventData(TEntity entity)
    {
        Entity = entity;
    }
}

[Serializable]
public class EntityUpdatedEventData<TEntity> : EntityEventData<TEntity>
{
    public EntityUpdatedEventData(TEntity entity) : base(entity)
    {
    }
}
