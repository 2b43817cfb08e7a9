// Stand-in for the ABP framework's local event bus (Volo.Abp.EventBus is not served): PublishAsync calls
// every registered ILocalEventHandler<T> of the event's type (or a base type), each resolved in its own scope.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.EventBus.Local;

public interface ILocalEventBus
{
    Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true) where TEvent : class;

    Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true);
}

public class LocalEventBus : ILocalEventBus, ISingletonDependency
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly EventHandlerTypeRegistry _registry;

    public LocalEventBus(IServiceScopeFactory scopeFactory, EventHandlerTypeRegistry registry)
    {
        _scopeFactory = scopeFactory;
        _registry = registry;
    }

    public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true) where TEvent : class =>
        PublishAsync(eventData.GetType(), eventData, onUnitOfWorkComplete);

    public async Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true)
    {
        foreach (var (handlerType, handlerInterface) in _registry.Find(typeof(ILocalEventHandler<>), eventType))
        {
            using var scope = _scopeFactory.CreateScope();
            var handler = EventHandlerTypeRegistry.Resolve(scope.ServiceProvider, handlerType);
            await EventHandlerTypeRegistry.InvokeAsync(handlerInterface, "HandleEventAsync", handler, eventData).ConfigureAwait(false);
        }
    }
}
