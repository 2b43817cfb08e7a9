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
}
