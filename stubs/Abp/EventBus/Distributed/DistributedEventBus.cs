// Stand-in for the ABP framework's distributed event bus (Volo.Abp.EventBus is not served): there is no
// broker, so a published event goes to the local event bus of this process.
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Local;

namespace Volo.Abp.EventBus.Distributed;

public interface IDistributedEventBus
{
    Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class;

    Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true);
}

public class LocalDistributedEventBus : IDistributedEventBus, ISingletonDependency
{
    private readonly ILocalEventBus _localEventBus;

    public LocalDistributedEventBus(ILocalEventBus localEventBus)
    {
        _localEventBus = localEventBus;
    }

    public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class =>
        _localEventBus.PublishAsync(eventData, onUnitOfWorkComplete);

    public Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) =>
        _localEventBus.PublishAsync(eventType, eventData, onUnitOfWorkComplete);
}
