// Stand-in for the DeviceModelManagement module's DeviceModelDto (the maker's module is not available here).
using System;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.DeviceModelManagement.DeviceModels.Dtos
{
    /// <summary>A device model (served from data/device-models.json).</summary>
    public class DeviceModelDto : EntityDto<Guid>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public string Specification { get; set; }

        public string SystemType { get; set; }

        public string SystemTypeName { get; set; }

        /// <summary>Device group (status group) of devices made from the model.</summary>
        public Guid? DeviceGroupId { get; set; }
    }
}
