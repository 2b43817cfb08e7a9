// Stand-in for the maker's device licence check (its licensing component is not available here).
using System.Threading.Tasks;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>设备授权校验</summary>
public interface IDeviceAuthChecker
{
    /// <summary>Throws when the device licence does not allow creating devices.</summary>
    Task CheckAsync();
}
