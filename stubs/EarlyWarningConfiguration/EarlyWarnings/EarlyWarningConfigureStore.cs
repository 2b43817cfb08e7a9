// Stand-in for the maker's EarlyWarningConfiguration module (not available here):
// the rules, kept in memory for the life of the process, each with its tenant.
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings;

public class EarlyWarningConfigureStore : ISingletonDependency
{
    private readonly List<Entry> _entries = new();

    public List<EarlyWarningConfigureDto> GetAll(Guid? tenantId)
    {
        lock (_entries)
        {
            return _entries.Where(x => x.TenantId == tenantId).Select(x => Copy(x.Rule)).ToList();
        }
    }

    public EarlyWarningConfigureDto Find(Guid? tenantId, Guid id)
    {
        lock (_entries)
        {
            var entry = _entries.FirstOrDefault(x => x.TenantId == tenantId && x.Rule.Id == id);
            return entry == null ? null : Copy(entry.Rule);
        }
    }

    public void Insert(Guid? tenantId, EarlyWarningConfigureDto rule)
    {
        lock (_entries)
        {
            _entries.Add(new Entry(tenantId, Copy(rule)));
        }
    }

    /// <summary>Replaces the stored rule with the same id; false when there is none.</summary>
    public bool Update(Guid? tenantId, EarlyWarningConfigureDto rule)
    {
        lock (_entries)
        {
            var index = _entries.FindIndex(x => x.TenantId == tenantId && x.Rule.Id == rule.Id);
            if (index < 0)
            {
                return false;
            }

            _entries[index] = new Entry(tenantId, Copy(rule));
            return true;
        }
    }

    public void Delete(Guid? tenantId, Guid id)
    {
        lock (_entries)
        {
            _entries.RemoveAll(x => x.TenantId == tenantId && x.Rule.Id == id);
        }
    }

    private static EarlyWarningConfigureDto Copy(EarlyWarningConfigureDto rule)
    {
        return new EarlyWarningConfigureDto
        {
            Id = rule.Id,
            Name = rule.Name,
            EntityTypeName = rule.EntityTypeName,
            EntityId = rule.EntityId,
            Condition = rule.Condition
        };
    }

    private sealed record Entry(Guid? TenantId, EarlyWarningConfigureDto Rule);
}
