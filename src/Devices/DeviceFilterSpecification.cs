using System;
using System.Linq.Expressions;
using Volo.Abp.Specifications;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// A device matches when its name, code or description contains the filter text; an empty filter matches every device.
/// </summary>
public class DeviceFilterSpecification : Specification<Device>
{
    public string? Filter { get; }

    public DeviceFilterSpecification(string? filter)
    {
        Filter = filter;
    }

    public override Expression<Func<Device, bool>> ToExpression()
    {
        if (string.IsNullOrEmpty(Filter))
        {
            return x => true;
        }

        var filter = Filter;
        return x => (x.Name != null && x.Name.Contains(filter))
                    || (x.Code != null && x.Code.Contains(filter))
                    || (x.Description != null && x.Description.Contains(filter));
    }
}
