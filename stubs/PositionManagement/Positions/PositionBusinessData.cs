// Stand-in for the maker's PositionManagement module (positions / data permissions, not available here): one business.
namespace Jalrinix.PositionManagement.Positions;

/// <summary>岗位业务</summary>
public class PositionBusinessData
{
    /// <summary>业务键，例如 EquipmentManagement.DeviceList</summary>
    public string Name { get; }

    public string DisplayName { get; }

    public string Description { get; }

    public PositionBusinessData(string name, string displayName, string description)
    {
        Name = name;
        DisplayName = displayName;
        Description = description;
    }
}
