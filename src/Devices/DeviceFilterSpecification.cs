/*
 * Matches devices whose Name, Code or Description contains the filter text, built as an expression
 * for a queryable.
 */
using System.Linq.Expressions;
using Volo.Abp.Specifications;

namespace Jalrinix.EquipmentManagement.Devices;

public class DeviceFilterSpecification : Specification<Device>
{
    public string? Filter { get; }

    public DeviceFilterSpecification(string? filter)
    {
        Filter = filter;
    }

    public override Expression<Func<Device, bool>> ToExpression()
    {
        // Only null or empty matches all; a whitespace filter is searched for literally.
        if (string.IsNullOrEmpty(Filter))
        {
            return x => true;
        }

        // Run in memory, Contains is ordinal and case-sensitive.
        var filter = Filter;
        return x => (x.Name != null && x.Name.Contains(filter))
                    || (x.Code != null && x.Code.Contains(filter))
                    || (x.Description != null && x.Description.Contains(filter));
    }
}
