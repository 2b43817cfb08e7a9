// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here):
// "sending" keeps the notification in SentNotificationStore and writes it to the log.
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Jalrizo.Abp.Notification.Notifications;

public class NotificationManagementAppService : INotificationManagementAppService, ITransientDependency
{
    private readonly SentNotificationStore _store;
    private readonly ILogger<NotificationManagementAppService> _logger;

    public NotificationManagementAppService(SentNotificationStore store, ILogger<NotificationManagementAppService> logger)
    {
        _store = store;
        _logger = logger;
    }

    public Task SendAsync(SendNotificationDto input)
    {
        Check.NotNull(input, nameof(input));

        _store.Add(input);
        _logger.LogInformation(
            "Notification {NotificationName} [{Severity}] to {Users}: {Message}; data: {Data}",
            input.NotificationName,
            input.Severity,
            string.Join(", ", (input.UserIds ?? new()).Select(x => x.ToString())),
            input.Data?.Message,
            JsonConvert.SerializeObject(input.Data));
        return Task.CompletedTask;
    }
}
