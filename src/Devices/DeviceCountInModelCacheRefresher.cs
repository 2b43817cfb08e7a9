/*
 * Handles local update events for Device entities by removing the cached device count of the model
 * that the device came from. The next reader of that DeviceCountInModelCache entry has to rebuild
 * it.
 */
using System.Threading.Tasks;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// 刷新型号下设备数量缓存
    /// </summary>
    public class DeviceCountInModelCacheRefresher : ILocalEventHandler<EntityUpdatedEventData<Device>>, ITransientDependency
    {
        private readonly IDistributedCache<DeviceCountInModelCache> _deviceCountInModelCache;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="deviceCountInModelCache"></param>
        public DeviceCountInModelCacheRefresher(IDistributedCache<DeviceCountInModelCache> deviceCountInModelCache)
        {
            _deviceCountInModelCache = deviceCountInModelCache;
        }

        /// <summary>
        /// 处理实体更新事件
        /// </summary>
        /// <param name="eventData"></param>
        /// <returns></returns>
        public virtual async Task HandleEventAsync(EntityUpdatedEventData<Device> eventData)
        {
            // A device with no FromModelInstanceId has no model count entry to remove.
            if (eventData.Entity.FromModelInstanceId != null)
            {
                // The key is the Guid's default string form, so code that writes this cache must
                // use the same form for the removal to hit. Only the device's current model entry
                // is removed.
                _deviceCountInModelCache.Remove(eventData.Entity.FromModelInstanceId.Value.ToString());
            }

            // Remove is called synchronously, and this await only satisfies the async handler
            // signature.
            await Task.CompletedTask;
        }
    }
}
