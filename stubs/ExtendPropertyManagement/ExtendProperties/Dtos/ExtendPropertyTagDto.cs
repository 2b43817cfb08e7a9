// Stand-in for the ExtendPropertyManagement module's ExtendPropertyTagDto (the maker's module is not available here).
using System;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    /// <summary>Short form of a property made from a template: id, name and value.</summary>
    public class ExtendPropertyTagDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
