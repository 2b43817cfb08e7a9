// Stand-in for the DeviceModelManagement module's DeviceModelExtendPropertyDto (the maker's module is not available here).
using System;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Json;

namespace Jalrinix.DeviceModelManagement.ExtendProperties.Dtos
{
    /// <summary>
    /// An extend property of a device model. Its property type is kept in ExtraProperties["PropertyType"].
    /// </summary>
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

        /// <summary>
        /// The property type kept in ExtraProperties (a name or a number, possibly JSON-quoted text); property when none.
        /// </summary>
        public ExtendPropertyType GetPropertyType(IJsonSerializer serializer)
        {
            if (ExtraProperties == null
                || !ExtraProperties.TryGetValue(ExtendPropertyTypeValue.ExtraPropertyName, out var value)
                || value == null)
            {
                return ExtendPropertyType.property;
            }

            // A JSON-quoted text such as "\"History\"" is read as JSON first.
            if (value is string text && text.TrimStart().StartsWith("\""))
            {
                value = serializer.Deserialize<string>(text);
            }

            return ExtendPropertyTypeValue.TryParse(value, out var propertyType) ? propertyType : ExtendPropertyType.property;
        }
    }
}
