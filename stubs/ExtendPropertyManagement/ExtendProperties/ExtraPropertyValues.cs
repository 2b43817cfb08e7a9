// Stand-in helper of the ExtendPropertyManagement module (not available here): typed reads of ExtraProperties values.
using System;
using System.Collections.Generic;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    internal static class ExtraPropertyValues
    {
        public static bool? GetBool(IDictionary<string, object> extraProperties, string name)
        {
            if (!extraProperties.TryGetValue(name, out var value) || value == null)
            {
                return null;
            }

            if (value is bool b)
            {
                return b;
            }

            return bool.TryParse(value.ToString()?.Trim().Trim('"'), out var parsed) ? parsed : null;
        }

        public static Guid? GetGuid(IDictionary<string, object> extraProperties, string name)
        {
            if (!extraProperties.TryGetValue(name, out var value) || value == null)
            {
                return null;
            }

            if (value is Guid g)
            {
                return g;
            }

            return Guid.TryParse(value.ToString()?.Trim().Trim('"'), out var parsed) ? parsed : null;
        }
    }
}
