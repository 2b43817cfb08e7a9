// Stand-in for the ExtendPropertyManagement module's property model (a named set of templates; the maker's module is not available here).
using System;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendPropertyModel : Entity<Guid>
    {
        public virtual string Name { get; protected set; }

        protected ExtendPropertyModel()
        {
        }
    }
}
