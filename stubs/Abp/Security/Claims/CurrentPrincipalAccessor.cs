// Stand-in for the ABP framework's current-principal accessor (Volo.Abp.Security is not served): the principal
// of the current call lives in an AsyncLocal.
using System;
using System.Security.Claims;
using System.Threading;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Security.Claims;

public static class AbpClaimTypes
{
    public static string UserId { get; set; } = ClaimTypes.NameIdentifier;

    public static string TenantId { get; set; } = "tenantid";
}

public interface ICurrentPrincipalAccessor
{
    ClaimsPrincipal Principal { get; }

    IDisposable Change(ClaimsPrincipal principal);
}

public class CurrentPrincipalAccessor : ICurrentPrincipalAccessor, ISingletonDependency
{
    private static readonly AsyncLocal<ClaimsPrincipal> Current = new();

    public ClaimsPrincipal Principal => Current.Value;

    public IDisposable Change(ClaimsPrincipal principal)
    {
        var previous = Current.Value;
        Current.Value = principal;
        return new DisposeAction(() => Current.Value = previous);
    }
}
