// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): a receiver of a notification.
using System;

namespace Jalrizo.Abp.Notification.Notifications;

/// <summary>用户标识</summary>
public class UserIdentifer
{
    public Guid UserId { get; set; }

    public Guid? TenantId { get; set; }

    public UserIdentifer(Guid userId, Guid? tenantId)
    {
        UserId = userId;
        TenantId = tenantId;
    }

    public override string ToString()
    {
        return TenantId.HasValue ? $"{TenantId}/{UserId}" : UserId.ToString();
    }
}
