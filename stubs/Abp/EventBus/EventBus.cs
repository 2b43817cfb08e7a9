// Stand-in for the ABP framework's event bus (Volo.Abp.EventBus is not served).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Volo.Abp.EventBus;

public interface IEventHandler
{
}

public interface ILocalEventHandler<in TEvent> : IEventHandler
{
    Task HandleEventAsync(TEvent eventData);
}

public class EventHandlerTypeRegistry
{
    private readonly HashSet<Type> _types = new();

    public IReadOnlyCollection<Type> Types
    {
        get { lock (_types) { return _types.ToList(); } }
    }

    public void AddFrom(IServiceCollection services)
    {
        lock (_types)
        {
            foreach (var descriptor in services)
            {
                var type = descriptor.IsKeyedService ? descriptor.KeyedImplementationType : descriptor.ImplementationType;
                if (type is { IsAbstract: false, IsGenericTypeDefinition: false } && type.GetInterfaces().Any(IsInteresting))
                {
                    _types.Add(type);
                }
            }
        }
    }

    private static bool IsInteresting(Type i) =>
        i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(ILocalEventHandler<>)
                            || i.GetGenericTypeDefinition() == typeof(BackgroundJobs.IAsyncBackgroundJob<>));

    public IEnumerable<(Type Type, Type Interface)> Find(Type genericInterface, Type argumentType) =>
        from type in Types
        from i in type.GetInterfaces()
        where i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface
              && i.GenericTypeArguments[0].IsAssignableFrom(argumentType)
        select (type, i);

    public static object Resolve(IServiceProvider provider, Type type) =>
        provider.GetService(type) ?? ActivatorUtilities.CreateInstance(provider, type);

    public static async Task InvokeAsync(Type @interface, string method, object target, object argument)
    {
        try
        {
            var result = @interface.GetMethod(method)!.Invoke(target, new[] { argument });
            if (result is Task task)
            {
                await task.ConfigureAwait(false);
            }
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
