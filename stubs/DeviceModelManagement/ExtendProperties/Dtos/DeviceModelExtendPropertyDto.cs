// Stand-in for the DeviceModelManagement module's DeviceModelExtendPropertyDto (the maker's module is not available here).
using System;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Json;

namespace Jalrinix.DeviceModelManagement.ExtendProperties.Dtos
{
    public class DeviceModelExtendPropertyDto : ExtensibleEntityDto<Guid>
    {
        public string FieldName { get; set; }

        public string DisplayName { get; set; }

        public string DataType { get; set; }

        public int Sort { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public bool Editabled { get; set; }

        public bool Required { get; set; }

        public Guid? ListId { get; set; }

        public string DataTypeId { get; set; }

        public string Unit { get; set; }

        public decimal? MaxLimit { get; set; }

        public decimal? MinLimit { get; set; }

        public ExtendPropertyType GetPropertyType(IJsonSerializer serializer)
        {
            if (ExtraProperties == null
                || !ExtraProperties.TryGetValue(ExtendPropertyTypeValue.ExtraPropertyName, out var value)
                || value == null)
            {
                return ExtendPropertyType.property;
            }

            if (value is string text && text.TrimStart().StartsWith("\""))
            {
                value = serializer.Deserialize<string>(text);
            }

            return ExtendPropertyTypeValue.TryParse(value, out var propertyType) ? propertyType : ExtendPropertyType.property;
        }
    }
}
