/*
 * Checks that the application module starts in the fixture and that every concrete
 * IApplicationService class in its assembly resolves from the container.
 */
using Volo.Abp.Application.Services;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

public class ModuleTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;

    public ModuleTests(TestApp app) => _app = app;

    [Fact]
    public void Module_starts_and_resolves_every_application_service()
    {
        var services = typeof(EquipmentManagementApplicationModule).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && typeof(IApplicationService).IsAssignableFrom(t))
            .ToList();

        // Requiring at least six keeps an empty scan from passing every check vacuously.
        Assert.True(services.Count >= 6);
        Assert.All(services, t => Assert.NotNull(_app.Services.GetService(t)));
    }
}
