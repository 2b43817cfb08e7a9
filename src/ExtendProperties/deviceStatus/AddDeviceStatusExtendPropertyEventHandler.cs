/*
 * Handles the local AddDeviceStatusEvent by passing its device ids to
 * AddDeviceStatusExtendPropertyHelper. The helper adds the device running-status property to each
 * listed device that does not have it yet.
 */
using Jalrinix.EquipmentManagement.Devices.deviceStatus;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.EquipmentManagement.ExtendProperties.deviceStatus;

/// <summary>
/// 监听设备运行状态事件
/// </summary>
public class AddDeviceStatusExtendPropertyEventHandler
    : ILocalEventHandler<AddDeviceStatusEvent>, ITransientDependency
{
    private readonly AddDeviceStatusExtendPropertyHelper _addDeviceStatusHelper;
    private readonly ICurrentTenant _currentTenant;
    private readonly ILogger<AddDeviceStatusExtendPropertyEventHandler> _logger;

    public AddDeviceStatusExtendPropertyEventHandler(AddDeviceStatusExtendPropertyHelper addDeviceStatusHelper,
    ICurrentTenant currentTenant,
    ILogger<AddDeviceStatusExtendPropertyEventHandler> logger)
    {
        this._addDeviceStatusHelper = addDeviceStatusHelper;
        this._currentTenant = currentTenant;
        this._logger = logger;
    }

    /// <summary>
    /// Runs the helper for the event's device ids and logs a start message first.
    /// </summary>
    public async Task HandleEventAsync(AddDeviceStatusEvent eventData)
    {
        try
        {
            _logger.LogInformation($"准备初始化设备运行状态属性");
            //创建属性
            await _addDeviceStatusHelper.AddDeviceStatusExtendPropertyAsync(eventData.DeviceIds).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Any failure from the helper is rethrown as a UserFriendlyException carrying only the
            // original message, so the original exception type and stack trace are not part of the
            // thrown exception.
            throw new UserFriendlyException($"初始化设备运行状态属性发生错误:{ex.Message}");
        }

    }
}
