// Stand-in for the DeviceModelManagement module's GetDeviceModelPropertiesRequestDto (the maker's module is not available here).
using System;

namespace Jalrinix.DeviceModelManagement.ExtendProperties.Dtos
{
    public class GetDeviceModelPropertiesRequestDto
    {
        public Guid DeviceModelId { get; set; }
    }
}
