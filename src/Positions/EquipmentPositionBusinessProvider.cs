/*
 * Adds the equipment position-business group, with a single device-list entry, to the context that
 * the position system builds; the work is synchronous and returns an already completed task.
 */
using System.Threading.Tasks;
using Jalrinix.PositionManagement.Positions;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.EquipmentManagement.Positions;

public class EquipmentPositionBusinessProvider : IPositionBusinessProvider, ITransientDependency
{
    public async Task CreateAsync(PositionBusinessContext context)
    {
        var group = new PositionBusinessGroup(EquipmentPositionBusinesses.Group);
        group.Data.Add(new PositionBusinessData(EquipmentPositionBusinesses.DeviceList, "设备列表", "设备列表"));

        context.Groups.Add(group);
        
        await Task.CompletedTask.ConfigureAwait(false);
    }
}
