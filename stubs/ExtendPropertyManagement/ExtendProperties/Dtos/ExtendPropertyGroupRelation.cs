// Stand-in for the ExtendPropertyManagement module's ExtendPropertyGroupRelation dto (the maker's module is not available here).
using System;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    /// <summary>A property in a property group, with its place in the group.</summary>
    public class ExtendPropertyGroupRelation
    {
        public Guid PropertyId { get; set; }

        public int Sort { get; set; }
    }
}
