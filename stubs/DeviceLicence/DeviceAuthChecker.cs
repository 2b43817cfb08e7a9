// Stand-in for the maker's device licence check (its licensing component is not available here).
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.EquipmentManagement.Devices;

public sealed class DeviceAuthChecker : IDeviceAuthChecker, ITransientDependency
{
    public const string RefusedMessage = "设备授权校验未通过 (device licence check refused)";

    public Task CheckAsync()
    {
        throw new UserFriendlyException(RefusedMessage);
    }
}
