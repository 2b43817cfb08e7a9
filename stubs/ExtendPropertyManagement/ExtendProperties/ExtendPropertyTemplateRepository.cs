// Stand-in for the ExtendPropertyManagement module's ExtendPropertyTemplate repository, on the in-memory store (the maker's module is not available here).
using System;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.InMemory;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendPropertyTemplateRepository : InMemoryRepository<ExtendPropertyTemplate, Guid>, IExtendPropertyTemplateRepository, ITransientDependency
    {
        public ExtendPropertyTemplateRepository(IAbpLazyServiceProvider lazyServiceProvider)
            : base(lazyServiceProvider)
        {
        }
    }
}
