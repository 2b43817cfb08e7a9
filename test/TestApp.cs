using System.Security.Claims;
using Jalrinix.EquipmentManagement.Host;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Security.Claims;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

/// <summary>
/// The ABP application as the host builds it (host module, stand-ins and all), one per test class.
/// </summary>
public class TestApp : IAsyncLifetime
{
    public static readonly Guid UserId = Guid.Parse("3a0f0000-0000-0000-0000-000000000001");

    public IAbpApplicationWithInternalServiceProvider Application { get; private set; } = null!;

    public IServiceProvider Services => Application.ServiceProvider;

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Signs a user in (as the host's X-User-Id / X-Tenant-Id headers do) until disposed.
    /// </summary>
    public IDisposable SignIn(Guid? userId = null, Guid? tenantId = null)
    {
        var claims = new List<Claim> { new(AbpClaimTypes.UserId, (userId ?? UserId).ToString()) };
        if (tenantId.HasValue)
        {
            claims.Add(new Claim(AbpClaimTypes.TenantId, tenantId.Value.ToString()));
        }
        return Get<ICurrentPrincipalAccessor>().Change(new ClaimsPrincipal(new ClaimsIdentity(claims, "test")));
    }

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("Abp__Telemetry__IsEnabled", "false");
        Application = await AbpApplicationFactory.CreateAsync<EquipmentManagementHostModule>();
        await Application.InitializeAsync();
    }

    public async Task DisposeAsync()
    {
        await Application.ShutdownAsync();
        Application.Dispose();
    }
}
