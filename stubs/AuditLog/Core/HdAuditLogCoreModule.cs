// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here): its core module.
using Volo.Abp.Modularity;

namespace Jalrinix.AuditLog.Core;

public class HdAuditLogCoreModule : AbpModule
{
}
