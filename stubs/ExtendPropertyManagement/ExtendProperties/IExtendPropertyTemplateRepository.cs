// Stand-in for the ExtendPropertyManagement module's ExtendPropertyTemplate repository (the maker's module is not available here).
using System;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public interface IExtendPropertyTemplateRepository : IRepository<ExtendPropertyTemplate, Guid>
    {
    }
}
