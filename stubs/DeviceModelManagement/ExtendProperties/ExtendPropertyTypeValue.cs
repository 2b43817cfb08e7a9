// Stand-in helper of the DeviceModelManagement module (not available here): reads an ExtendPropertyType kept as an extra property.
using System;

namespace Jalrinix.DeviceModelManagement.ExtendProperties
{
    internal static class ExtendPropertyTypeValue
    {
        /// <summary>Key under which the property type is kept in ExtraProperties.</summary>
        public const string ExtraPropertyName = "PropertyType";

        public static bool TryParse(object value, out ExtendPropertyType propertyType)
        {
            propertyType = ExtendPropertyType.property;
            if (value == null)
            {
                return false;
            }

            if (value is ExtendPropertyType typed)
            {
                propertyType = typed;
                return true;
            }

            var text = value.ToString()?.Trim().Trim('"');
            if (string.IsNullOrEmpty(text)
                || !Enum.TryParse(text, true, out ExtendPropertyType parsed)
                || !Enum.IsDefined(typeof(ExtendPropertyType), parsed))
            {
                return false;
            }

            propertyType = parsed;
            return true;
        }
    }
}
