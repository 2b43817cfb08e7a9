// Stand-in for the ExtendPropertyManagement module's ObjectCalculatorHelper (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    /// <summary>
    /// Builds an object whose properties are form items: each AddPropertyAsync adds a property named after the item,
    /// typed by its form type; CreateInstanceAsync makes an instance of that runtime type.
    /// </summary>
    public class ObjectCalculatorHelper
    {
        private readonly List<DynamicProperty> _properties = new();

        public Task AddPropertyAsync(string name, string formType)
        {
            Check.NotNullOrWhiteSpace(name, nameof(name));

            // A second item with the same name replaces the first.
            _properties.RemoveAll(x => x.Name == name);
            _properties.Add(new DynamicProperty(name, GetPropertyType(formType)));
            return Task.CompletedTask;
        }

        public Task<object> CreateInstanceAsync()
        {
            var type = DynamicClassFactory.CreateType(_properties.ToList(), false);
            return Task.FromResult(Activator.CreateInstance(type));
        }

        private static Type GetPropertyType(string formType)
        {
            switch (formType?.Trim().ToLowerInvariant())
            {
                case "number":
                case "decimal":
                    return typeof(decimal?);
                case "integer":
                case "int":
                    return typeof(int?);
                case "boolean":
                case "bool":
                case "switch":
                case "checkbox":
                    return typeof(bool?);
                case "datetime":
                case "date":
                    return typeof(DateTime?);
                default:
                    return typeof(string);
            }
        }
    }
}
