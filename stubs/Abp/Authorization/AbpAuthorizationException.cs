// Stand-in for the ABP framework's authorization exception (Volo.Abp.Authorization is not served): thrown
// when a call needs a signed-in user and there is none; the host answers 401.
using System;

namespace Volo.Abp.Authorization;

[Serializable]
public class AbpAuthorizationException : AbpException
{
    public AbpAuthorizationException()
    {
    }

    public AbpAuthorizationException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
}
