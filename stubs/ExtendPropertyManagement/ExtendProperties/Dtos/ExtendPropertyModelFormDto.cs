// Stand-in for the ExtendPropertyManagement module's ExtendPropertyModelFormDto (the maker's module is not available here).
using System.Collections.Generic;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    /// <summary>A form built from the templates of one property model.</summary>
    public class ExtendPropertyModelFormDto
    {
        /// <summary>Name of the property model.</summary>
        public string FormGroup { get; set; }

        public List<ExtendPropertyFormItemDto> FormItems { get; set; } = new();
    }
}
