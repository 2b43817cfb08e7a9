/*
 * Turns a property's stored text into a JavaScript literal, choosing the form by data type name: a
 * number, true or false, or a quoted string. Type names match ignoring case and surrounding
 * spaces.
 */
using System.Globalization;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Newtonsoft.Json;

namespace Jalrinix.EquipmentManagement.ExtendProperties.Extensions;

/// <summary>Reads a property's value by its data type name.</summary>
public static class ExtendPropertyValueExtensions
{
    private static readonly HashSet<string> NumericalDataTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        ExtendPropertyDataTypes.Number, ExtendPropertyDataTypes.Integer
    };

    private static readonly HashSet<string> BooleanDataTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        ExtendPropertyDataTypes.Boolean
    };

    /// <summary>Whether values of this data type are numbers.</summary>
    public static bool IsNumerical(this string dataType)
    {
        return dataType != null && NumericalDataTypes.Contains(dataType.Trim());
    }

    private static bool IsBoolean(string dataType)
    {
        return dataType != null && BooleanDataTypes.Contains(dataType.Trim());
    }

    public static string GetJavascriptExpressionValue(this string value, string dataType)
    {
        if (dataType.IsNumerical())
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "0";
            }

            // Example: " 2.50 " gives 2.50, "1e3" gives 1000, and "1,5" fails invariant parsing
            // and gives 0.
            return decimal.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : "0";
        }

        if (IsBoolean(dataType))
        {
            var text = value?.Trim() ?? string.Empty;
            // "TRUE", "1" and "-0.5" count as true, while "yes", blank text and "0" count as
            // false.
            var isTrue = text.Equals("true", StringComparison.OrdinalIgnoreCase)
                         || (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) && n != 0);
            return isTrue ? "true" : "false";
        }

        // Other types become a quoted, escaped JSON string literal, with null treated as empty
        // text.
        return JsonConvert.ToString(value ?? string.Empty);
    }
}
