// Stand-in for the ABP framework's object-mapping contracts (Volo.Abp.ObjectMapping is not served).
namespace Volo.Abp.ObjectMapping;

public interface IObjectMapper
{
    /// <summary>Maps to a new object; a null source gives default.</summary>
    TDestination Map<TSource, TDestination>(TSource source);

    /// <summary>Maps onto an existing object; a null source gives default.</summary>
    TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
}

public interface IObjectMapper<TContext> : IObjectMapper
{
}
