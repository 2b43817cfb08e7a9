// Stand-in for the ABP framework's current user (Volo.Abp.Users is not served): reads the claims of the current
// principal (ICurrentPrincipalAccessor).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Security.Claims;

namespace Volo.Abp.Users;

public interface ICurrentUser
{
    bool IsAuthenticated { get; }

    Guid? Id { get; }
}

[ExposeServices(typeof(ICurrentUser), typeof(CurrentUser))]
public class CurrentUser : ICurrentUser, ISingletonDependency
{
    private readonly ICurrentPrincipalAccessor _principalAccessor;

    public CurrentUser(ICurrentPrincipalAccessor principalAccessor)
    {
        _principalAccessor = principalAccessor;
    }

    public bool IsAuthenticated => Id.HasValue;

    public Guid? Id => Guid.TryParse(_principalAccessor.Principal?.FindFirst(AbpClaimTypes.UserId)?.Value, out var id) ? id : null;

    /// <summary>Replaces only the user id claim (used by IUnitOfWork.SetUserId).</summary>
    public IDisposable ChangeUserId(Guid? userId)
    {
        var claims = _principalAccessor.Principal?.Claims.Where(c => c.Type != AbpClaimTypes.UserId).ToList() ?? new List<Claim>();
        if (userId != null)
        {
            claims.Add(new Claim(AbpClaimTypes.UserId, userId.ToString()!));
        }
        return _principalAccessor.Change(new ClaimsPrincipal(new ClaimsIdentity(claims, userId == null ? null : "StandIn")));
    }
}
