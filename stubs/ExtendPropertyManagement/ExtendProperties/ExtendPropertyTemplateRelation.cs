// Stand-in for the ExtendPropertyManagement module's template-to-property relation (the maker's module is not available here).
using System;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    /// <summary>A property held by a template (property group), with its place in the group.</summary>
    public class ExtendPropertyTemplateRelation
    {
        public virtual Guid PropertyId { get; protected set; }

        public virtual int Sort { get; set; }

        protected ExtendPropertyTemplateRelation()
        {
        }

        public ExtendPropertyTemplateRelation(Guid propertyId, int sort)
        {
            PropertyId = propertyId;
            Sort = sort;
        }
    }
}
