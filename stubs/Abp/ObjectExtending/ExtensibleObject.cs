// Stand-in for the ABP framework's ExtensibleObject (Volo.Abp.ObjectExtending is not served).
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Volo.Abp.Data;

namespace Volo.Abp.ObjectExtending;

[Serializable]
public class ExtensibleObject : IHasExtraProperties
{
    [JsonInclude]
    public ExtraPropertyDictionary ExtraProperties { get; protected set; } = new ExtraPropertyDictionary();

    public ExtensibleObject()
    {
    }

    public object GetProperty(string name, object defaultValue = null) => ExtraProperties.GetValueOrDefault(name) ?? defaultValue;

    public TProperty GetProperty<TProperty>(string name, TProperty defaultValue = default) =>
        ExtraPropertyDictionary.ConvertValue(ExtraProperties.GetValueOrDefault(name), defaultValue);

    public ExtensibleObject SetProperty(string name, object value)
    {
        ExtraProperties[name] = value;
        return this;
    }

    public bool HasProperty(string name) => ExtraProperties.ContainsKey(name);

    public ExtensibleObject RemoveProperty(string name)
    {
        ExtraProperties.Remove(name);
        return this;
    }
}
