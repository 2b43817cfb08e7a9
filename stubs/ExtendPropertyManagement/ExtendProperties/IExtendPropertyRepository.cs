// Stand-in for the ExtendPropertyManagement module's ExtendProperty repository (the maker's module is not available here).
using System;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public interface IExtendPropertyRepository : IRepository<ExtendProperty, Guid>
    {
    }
}
