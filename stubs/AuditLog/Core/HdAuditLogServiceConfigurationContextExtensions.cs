// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here):
// PostConfigureAuditLog<TModule>() records the module's audited types in HdAuditLogOptions.
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Jalrinix.AuditLog.Core;

public static class HdAuditLogServiceConfigurationContextExtensions
{
    public static ServiceConfigurationContext PostConfigureAuditLog<TModule>(this ServiceConfigurationContext context)
        where TModule : IAbpModule
    {
        var auditedTypes = typeof(TModule).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract)
            .Where(t => t.IsDefined(typeof(HdAuditLogAttribute), true) ||
                        t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .Any(m => m.IsDefined(typeof(HdAuditLogAttribute), true)))
            .ToList();

        context.Services.Configure<HdAuditLogOptions>(options =>
        {
            foreach (var type in auditedTypes.Where(t => !options.AuditedTypes.Contains(t)))
            {
                options.AuditedTypes.Add(type);
            }
        });
        return context;
    }
}
