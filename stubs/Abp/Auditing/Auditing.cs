// Stand-in for the ABP framework's auditing contracts (Volo.Abp.Auditing is not served).
using System;

namespace Volo.Abp.Auditing;

public interface IHasCreationTime
{
    DateTime CreationTime { get; }
}

public interface ICreationAuditedObject : IHasCreationTime
{
    Guid? CreatorId { get; }
}

public interface IAuditedObject : ICreationAuditedObject
{
    DateTime? LastModificationTime { get; }
    Guid? LastModifierId { get; }
}

public interface IFullAuditedObject : IAuditedObject, ISoftDelete
{
    Guid? DeleterId { get; }
    DateTime? DeletionTime { get; }
}

/// <summary>Marks a class or method as not audited; a plain marker here.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Interface)]
public class DisableAuditingAttribute : Attribute
{
}
