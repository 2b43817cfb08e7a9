/*
 * Exercises the host's configuration services on the shared TestApp fixture: the HTTP dispatcher's
 * sign-in gate, data-source create, page, update and delete, device-status configurations, and the
 * position businesses gathered at start-up. xUnit builds one TestApp per test class, so every test
 * here sees what earlier tests in the class left behind. The status test's one-item list therefore
 * only holds while no other test in this class creates status configurations.
 */
using Jalrinix.EquipmentManagement.DataSources;
using Jalrinix.EquipmentManagement.DeviceStatusConfigs;
using Jalrinix.EquipmentManagement.DeviceStatusConfigs.dtos;
using Jalrinix.EquipmentManagement.Host;
using Jalrinix.PositionManagement.Positions;
using Microsoft.AspNetCore.Http;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

public class ConfigurationTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;

    public ConfigurationTests(TestApp app) => _app = app;

    /// <summary>
    /// Builds status ids whose last group is eleven zeros then n, so Status(2) ends in
    /// 000000000002. Only a single digit keeps that group at twelve characters; n = 10 would make
    /// Guid.Parse throw.
    /// </summary>
    private static Guid Status(int n) => Guid.Parse($"6a1d2e30-5b7c-4f00-8e10-00000000000{n}");

    [Theory]
    [InlineData("DataSource", "Create", false, 401)]
    public async Task Host_lets_only_a_signed_in_user_through(string service, string method, bool signedIn, int status)
    {
        var http = new DefaultHttpContext { RequestServices = _app.Services };
        // The header carries the test user's id only when signedIn is true. The single case sends
        // no user and expects 401.
        http.Request.Headers["X-User-Id"] = signedIn ? TestApp.UserId.ToString() : null;
        var result = await new ApiDispatcher(typeof(EquipmentManagementApplicationModule).Assembly).HandleAsync(http, service, method);
        // A result that sets no status code counts as 200.
        Assert.Equal(status, ((IStatusCodeHttpResult)result).StatusCode ?? 200);
    }

    [Fact]
    public async Task Data_sources_are_created_paged_updated_and_deleted()
    {
        using var _ = _app.SignIn();
        var sources = _app.Get<IDataSourceAppService>();
        var a = await sources.CreateAsync(new() { Name = "B gateway" });
        await sources.CreateAsync(new() { Name = "A scada" });
        // Sorted by name with one item per page, the page holds "A scada", while TotalCount still
        // counts both sources.
        var page = await sources.GetListAsync(new() { Sorting = "Name", MaxResultCount = 1 });
        Assert.Equal(("A scada", 2L), (Assert.Single(page.Items).Name, page.TotalCount));
        await sources.UpdateAsync(a.Id, new() { Name = "C gateway" });
        Assert.Equal("C gateway", (await sources.GetAsync(a.Id)).Name);
        await sources.DeleteAsync(a.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => sources.GetAsync(a.Id));
    }

    [Fact]
    public async Task Status_configurations_keep_one_per_known_status_with_its_name()
    {
        // This test never signs in, yet the status-configuration calls below succeed without a
        // user.
        var configs = _app.Get<IDeviceStatusConfigurationAppService>();
        CreateUpdateDeviceStatusConfigurationDto Input(int n) => new() { Expressions = "{Run}==1", DeviceStatuId = Status(n) };
        var run = await configs.CreateAsync(Input(2));
        var stop = await configs.CreateAsync(Input(3));
        Assert.Equal("运行", run.DeviceStatusName);
        // Three calls are refused: a second configuration for a status already in use, an unknown
        // status (Status(9)), and moving another configuration onto a status already in use.
        await Assert.ThrowsAsync<UserFriendlyException>(() => configs.CreateAsync(Input(2)));
        await Assert.ThrowsAsync<UserFriendlyException>(() => configs.CreateAsync(Input(9)));
        await Assert.ThrowsAsync<UserFriendlyException>(() => configs.UpdateAsync(stop.Id, Input(2)));
        // Moving to a free status is allowed, and the returned name follows the new status.
        Assert.Equal("故障", (await configs.UpdateAsync(stop.Id, Input(4))).DeviceStatusName);

        await configs.DeleteAsync(run.Id);
        // A deleted configuration is reported with UserFriendlyException, not with
        // EntityNotFoundException as for data sources.
        await Assert.ThrowsAsync<UserFriendlyException>(() => configs.GetAsync(run.Id));
        Assert.Equal(stop.Id, Assert.Single(await configs.GetListAsync()).Id);
    }

    [Fact]
    public void Position_businesses_collected_at_start_hold_the_equipment_device_list()
    {
        var group = Assert.Single(_app.Get<PositionBusinessContext>().Groups, g => g.Name == "EquipmentManagement");
        Assert.Equal("EquipmentManagement.DeviceList", Assert.Single(group.Data).Name);
    }
}
