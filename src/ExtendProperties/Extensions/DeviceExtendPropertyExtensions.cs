/*
 * Fills PropertyType and ParentId on device property DTOs from ExtraProperties, and PropertyType
 * on group DTOs from the third '|' part of EntityTypeName. Each setter resets the member to its
 * default (property or null) and overwrites it only when a value is found. It then returns the DTO
 * so calls chain. Stored values may be the enum, a boxed integer, a Guid or text, and the readers
 * try these in turn before passing leftover text to the JSON serializer.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Volo.Abp.Json;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Extensions;

/// <summary>Fills the members of the device property DTOs that the maps leave out.</summary>
public static class DeviceExtendPropertyExtensions
{
    public const string PropertyTypeKey = "PropertyType";

    public const string ParentIdKey = "ParentDeviceModelId";

    public static DeviceExtendPropertyDto SetPropertyType(this DeviceExtendPropertyDto dto, IJsonSerializer serializer)
    {
        dto.PropertyType = ExtendPropertyType.property;
        if (dto.ExtraProperties != null
            && dto.ExtraProperties.TryGetValue(PropertyTypeKey, out var value)
            && value != null)
        {
            dto.PropertyType = ReadPropertyType(value, serializer);
        }

        return dto;
    }

    public static DeviceExtendPropertyDto SetParentId(this DeviceExtendPropertyDto dto, IJsonSerializer serializer)
    {
        dto.ParentId = null;
        if (dto.ExtraProperties != null
            && dto.ExtraProperties.TryGetValue(ParentIdKey, out var value)
            && value != null)
        {
            dto.ParentId = ReadGuid(value, serializer);
        }

        return dto;
    }

    public static DeviceExtendPropertyGroupDto SetPropertyType(this DeviceExtendPropertyGroupDto dto)
    {
        dto.PropertyType = ExtendPropertyType.property;
        // A null name splits into one part and keeps the default. "a|b|property" gives parts[2]
        // "property", which is parsed ignoring case.
        var parts = (dto.EntityTypeName ?? string.Empty).Split('|');
        if (parts.Length > 2
            && Enum.TryParse<ExtendPropertyType>(parts[2].Trim(), true, out var propertyType)
            && Enum.IsDefined(propertyType))
        {
            dto.PropertyType = propertyType;
        }

        return dto;
    }

    private static ExtendPropertyType ReadPropertyType(object value, IJsonSerializer serializer)
    {
        if (value is ExtendPropertyType propertyType)
        {
            return propertyType;
        }

        if (value is int or long or short or byte)
        {
            // Convert.ToInt32 throws OverflowException for a long outside the int range.
            return (ExtendPropertyType)Convert.ToInt32(value);
        }

        var text = value.ToString()!.Trim();
        if (Enum.TryParse(text, true, out propertyType) && Enum.IsDefined(propertyType))
        {
            return propertyType;
        }

        return serializer.Deserialize<ExtendPropertyType>(text);
    }

    private static Guid? ReadGuid(object value, IJsonSerializer serializer)
    {
        if (value is Guid guid)
        {
            return guid;
        }

        var text = value.ToString()!.Trim();
        // Blank text means no parent, and no parse is attempted.
        if (text.Length == 0)
        {
            return null;
        }

        if (Guid.TryParse(text, out guid))
        {
            return guid;
        }

        return serializer.Deserialize<Guid?>(text);
    }
}
