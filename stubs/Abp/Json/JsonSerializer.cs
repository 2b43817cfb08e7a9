// Stand-in for the ABP framework's JSON serializer (Volo.Abp.Json is not served), over Newtonsoft.Json.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Json;

public interface IJsonSerializer
{
    string Serialize(object obj, bool camelCase = true, bool indented = false);

    T Deserialize<T>(string jsonString, bool camelCase = true);

    object Deserialize(Type type, string jsonString, bool camelCase = true);
}

public class NewtonsoftJsonSerializer : IJsonSerializer, ITransientDependency
{
    /// <summary>
    /// Fixed settings with no converters, unlike ABP's Newtonsoft serializer, which adds the
    /// converters registered in its options.
    /// </summary>
    private static readonly JsonSerializerSettings CamelCase = new()
    {
        ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
    };

    private static readonly JsonSerializerSettings AsIs = new();

    public string Serialize(object obj, bool camelCase = true, bool indented = false) =>
        JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None, camelCase ? CamelCase : AsIs);

    public T Deserialize<T>(string jsonString, bool camelCase = true) =>
        JsonConvert.DeserializeObject<T>(jsonString, camelCase ? CamelCase : AsIs);

    public object Deserialize(Type type, string jsonString, bool camelCase = true) =>
        JsonConvert.DeserializeObject(jsonString, type, camelCase ? CamelCase : AsIs);
}
