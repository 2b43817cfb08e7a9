// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here): its core module.
using Volo.Abp.Modularity;

namespace Jalrinix.AuditLog.Core;

/// <summary>
/// Audit log core module; the data writer is registered by convention from this assembly.
/// </summary>
public class HdAuditLogCoreModule : AbpModule
{
}
