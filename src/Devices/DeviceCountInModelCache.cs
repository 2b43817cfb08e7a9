using System;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// 由该型号的数量缓存
    /// </summary>
    public class DeviceCountInModelCache
    {
        /// <summary>
        /// 数量
        /// </summary>
        public long Count { get; set; }

        /// <summary>
        /// 型号ID
        /// </summary>
        public Guid ModelId { get; set; }
    }
}
