/*
 * Drives ApiDispatcher directly, with no server. Each call builds a DefaultHttpContext in a new DI
 * scope, writes the arguments as a JSON body and lets the dispatcher pick a service and method by
 * name. It then executes the returned result and parses the response body. An X-User-Id header
 * stands for the signed-in user. The tests cover routing, authorization, error-to-status mapping
 * and overload choice.
 */
using System.Text;
using Jalrinix.EquipmentManagement.Host;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

public class HostTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;
    /// <summary>
    /// Services and methods are looked up in the application module's assembly.
    /// </summary>
    private readonly ApiDispatcher _dispatcher = new(typeof(EquipmentManagementApplicationModule).Assembly);

    public HostTests(TestApp app) => _app = app;

    private async Task<(int Status, JToken Body)> PostAsync(string service, string method, object? args = null, string? userId = null)
    {
        using var scope = _app.Services.CreateScope();
        var http = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        // No args sends an empty body, a string is sent verbatim so malformed JSON like "{" can be
        // tested, and anything else is serialized.
        http.Request.Body = new MemoryStream(Encoding.UTF8.GetBytes(args == null ? "" : args as string ?? JsonConvert.SerializeObject(args)));
        http.Response.Body = new MemoryStream();
        if (userId != null)
        {
            http.Request.Headers["X-User-Id"] = userId;
        }
        // HandleAsync only yields a result; executing it writes the status code and body.
        await (await _dispatcher.HandleAsync(http, service, method)).ExecuteAsync(http);
        var text = Encoding.UTF8.GetString(((MemoryStream)http.Response.Body).ToArray());
        // An empty body, as from Delete, becomes a JSON null token.
        return (http.Response.StatusCode, text.Length == 0 ? JValue.CreateNull() : JToken.Parse(text));
    }

    [Fact]
    public async Task Sample_is_served_and_its_authorized_method_needs_a_user()
    {
        Assert.Equal(42, (int)(await PostAsync("Sample", "Get")).Body["value"]!);
        Assert.Equal(401, (await PostAsync("Sample", "GetAuthorizedAsync")).Status);
        // Lower-case names without the Async suffix still resolve once a user id is supplied.
        Assert.Equal(42, (int)(await PostAsync("sample", "getAuthorized", userId: TestApp.UserId.ToString())).Body["value"]!);
    }

    [Fact]
    public async Task A_device_created_by_one_call_is_found_by_the_next()
    {
        var user = TestApp.UserId.ToString();
        Assert.Equal(401, (await PostAsync("Device", "Create", new { input = new { name = "P1" } })).Status);
        var created = await PostAsync("Device", "Create", new { input = new { name = "P1" } }, user);
        Assert.Equal(200, created.Status);
        var found = await PostAsync("Device", "Get", new { id = (string)created.Body["id"]! }, user);
        Assert.Equal("P1", (string)found.Body["name"]!);
        Assert.Equal((string)created.Body["code"], (string)found.Body["code"]);
        // CreateNoAuth answers 404 through the dispatcher even with a user.
        Assert.Equal(404, (await PostAsync("DeviceExtendProperty", "CreateNoAuth", new { input = new { deviceId = (string)created.Body["id"]!, fieldName = "f" } }, user)).Status);
        Assert.Equal(JTokenType.Null, (await PostAsync("Device", "Delete", new { id = (string)created.Body["id"]! }, user)).Body.Type);
        Assert.Equal(404, (await PostAsync("Device", "Get", new { id = (string)created.Body["id"]! }, user)).Status);
    }

    [Fact]
    public async Task Errors_map_to_status_codes()
    {
        Assert.Equal(404, (await PostAsync("Nothing", "Get")).Status);
        Assert.Equal(400, (await PostAsync("Sample", "Get", "{")).Status);
        // An argument name that no method accepts gives 404, not 400.
        Assert.Equal(404, (await PostAsync("Sample", "Get", new { unknown = 1 })).Status);
        Assert.Equal(404, (await PostAsync("Device", "Get", new { id = Guid.NewGuid() })).Status);
        var refused = await PostAsync("Device", "GetDeviceByCode", new { code = "none" });
        Assert.Equal(404, refused.Status);
        var friendly = await PostAsync("DeviceStatusConfiguration", "Get", new { id = Guid.NewGuid() });
        Assert.Equal(400, friendly.Status);
        // This failure comes back as 400 with the message under error.message.
        Assert.Equal("不存在该配置", (string)friendly.Body["error"]!["message"]!);
    }

    [Fact]
    public async Task Overloads_are_told_apart_by_their_arguments()
    {
        var user = TestApp.UserId.ToString();
        // Both calls name GetDataSourceTags; the argument shape chooses the overload, and the
        // device lookup with an unknown code gives 400.
        var byDevice = await PostAsync("Device", "GetDataSourceTags", new { input = new { deviceId = Guid.NewGuid(), deviceCode = "none" } }, user);
        Assert.Equal(400, byDevice.Status);
        var paged = await PostAsync("Device", "GetDataSourceTags", new { input = new { onlyUnBindTag = true, maxResultCount = 5 } }, user);
        Assert.Equal(200, paged.Status);
        Assert.NotNull(paged.Body["totalCount"]);
    }
}
