// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here):
// PostConfigureAuditLog<TModule>() sets up nothing, since nothing here writes audit logs.
using Volo.Abp.Modularity;

namespace Jalrinix.AuditLog.Core;

public static class HdAuditLogServiceConfigurationContextExtensions
{
    public static ServiceConfigurationContext PostConfigureAuditLog<TModule>(this ServiceConfigurationContext context)
        where TModule : IAbpModule => context;
}
