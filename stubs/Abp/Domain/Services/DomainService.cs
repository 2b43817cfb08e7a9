// Stand-in for the ABP framework's domain-service base (Volo.Abp.Ddd.Domain is not served).
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Domain.Services;

public interface IDomainService : ITransientDependency
{
}
