// Stand-in for the ExtendPropertyManagement module's ExtendProperty repository, on the in-memory store (the maker's module is not available here).
using System;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.InMemory;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendPropertyRepository : InMemoryRepository<ExtendProperty, Guid>, IExtendPropertyRepository, ITransientDependency
    {
        public ExtendPropertyRepository(IAbpLazyServiceProvider lazyServiceProvider)
            : base(lazyServiceProvider)
        {
        }
    }
}
