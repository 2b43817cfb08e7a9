// Stand-in for the ABP framework's extra-property dictionary (Volo.Abp.ObjectExtending is not served).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Volo.Abp.Data;

/// <summary>
/// Extra-property bag with typed reads. ConvertValue turns raw, Newtonsoft JToken or
/// System.Text.Json values into the requested type, and JSON nulls give the default value.
/// </summary>
[Serializable]
public class ExtraPropertyDictionary : Dictionary<string, object?>
{
    public ExtraPropertyDictionary()
    {
    }

    public ExtraPropertyDictionary(IDictionary<string, object?> dictionary) : base(dictionary)
    {
    }

    public static T ConvertValue<T>(object value, T defaultValue = default)
    {
        switch (value)
        {
            case null:
                return defaultValue;
            case T typed:
                return typed;
            case JToken token:
                return token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            case System.Text.Json.JsonElement element:
                if (element.ValueKind is System.Text.Json.JsonValueKind.Null or System.Text.Json.JsonValueKind.Undefined)
                {
                    return defaultValue;
                }
                if (element.ValueKind != System.Text.Json.JsonValueKind.String)
                {
                    return System.Text.Json.JsonSerializer.Deserialize<T>(element.GetRawText());
                }
                value = element.GetString();
                break;
        }

        var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (target == typeof(string))
        {
            return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        if (target.IsEnum)
        {
            return (T)Enum.Parse(target, value.ToString()!, true);
        }
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
        {
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
        return (T)TypeDescriptor.GetConverter(target).ConvertFromInvariantString(value.ToString()!)!;
    }
}

public interface IHasExtraProperties
{
    ExtraPropertyDictionary ExtraProperties { get; }
}

public static class HasExtraPropertiesExtensions
{
    public static bool HasProperty(this IHasExtraProperties source, string name) => source.ExtraProperties.ContainsKey(name);

    public static object GetProperty(this IHasExtraProperties source, string name, object defaultValue = null) =>
        source.ExtraProperties.GetValueOrDefault(name) ?? defaultValue;

    public static TProperty GetProperty<TProperty>(this IHasExtraProperties source, string name, TProperty defaultValue = default) =>
        ExtraPropertyDictionary.ConvertValue(source.ExtraProperties.GetValueOrDefault(name), defaultValue);

    public static TSource SetProperty<TSource>(this TSource source, string name, object value)
        where TSource : IHasExtraProperties
    {
        // The value is stored as given. It is not validated against object extension definitions,
        // as ABP's SetProperty does by default.
        source.ExtraProperties[name] = value;
        return source;
    }

    public static TSource RemoveProperty<TSource>(this TSource source, string name)
        where TSource : IHasExtraProperties
    {
        source.ExtraProperties.Remove(name);
        return source;
    }
}
