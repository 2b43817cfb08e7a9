// Stand-in for the DeviceModelManagement module's DeviceModelExtendPropertyGroupDto (the maker's module is not available here).
using System;
using System.Collections.Generic;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.DeviceModelManagement.ExtendProperties.Dtos
{
    public class DeviceModelExtendPropertyGroupDto : EntityDto<Guid>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public ExtendPropertyType PropertyType { get; set; }

        public List<ExtendPropertyGroupRelation> Properties { get; set; } = new();

        public ExtendPropertyType GetPropertyType()
        {
            return PropertyType;
        }
    }
}
