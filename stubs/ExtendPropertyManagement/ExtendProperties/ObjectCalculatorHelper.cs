// Stand-in for the ExtendPropertyManagement module's ObjectCalculatorHelper (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ObjectCalculatorHelper
    {
        private readonly List<DynamicProperty> _properties = new();

        public Task AddPropertyAsync(string name, string formType)
        {
            Check.NotNullOrWhiteSpace(name, nameof(name));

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
