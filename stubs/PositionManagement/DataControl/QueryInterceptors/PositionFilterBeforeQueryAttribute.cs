// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here):
// marks a list query whose organisation-unit filter the position module fills from the user's position.
using System;

namespace Jalrinix.PositionManagement.DataControl.QueryInterceptors;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PositionFilterBeforeQueryAttribute : Attribute
{
    /// <summary>业务键，例如 EquipmentManagement.DeviceList</summary>
    public string Business { get; }

    /// <summary>Whether a position must grant the business for the query to run.</summary>
    public bool Required { get; set; } = true;

    /// <summary>Name of the input member that holds the organisation unit id.</summary>
    public string OrganizationUnitFieldName { get; set; }

    /// <summary>Name of the input member that says whether child units are included.</summary>
    public string ContainesChildrenFieldName { get; set; }

    public PositionFilterBeforeQueryAttribute(string business)
    {
        Business = business;
    }
}
