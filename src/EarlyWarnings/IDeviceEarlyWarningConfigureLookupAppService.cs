using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.EarlyWarnings;

/// <summary>设备报警配置查询服务</summary>
public interface IDeviceEarlyWarningConfigureLookupAppService : IApplicationService
{
    /// <summary>Null when there is no such rule.</summary>
    Task<DeviceEarlyWarningConfigureDto> FindByIdAsync(Guid id);

    Task<string> GetEarlyWarningConditionByIdWithValueAsync(Guid id);

    /// <summary>The condition with every {[device].[field]} replaced by the field's value.</summary>
    Task<string> GetEarlyWarningConditionWithValueAsync(string originalCondition);

    Task<List<DeviceEarlyWarningConfigureDto>> GetListByDeviceAsync(Guid deviceId, Guid? extendPropertyId = null);
}
