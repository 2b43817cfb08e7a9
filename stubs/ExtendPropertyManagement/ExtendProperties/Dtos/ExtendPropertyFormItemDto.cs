// Stand-in for the ExtendPropertyManagement module's ExtendPropertyFormItemDto (the maker's module is not available here).
using System;
using System.Collections.Generic;
using Volo.Abp;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    /// <summary>One form item: a template with its form type.</summary>
    public class ExtendPropertyFormItemDto
    {
        public Guid TemplateId { get; set; }

        public string TemplateName { get; set; }

        public string Description { get; set; }

        public string FormType { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>Code of the data-dictionary type whose items the item offers.</summary>
        public string DataDictionaryTypeCode { get; set; }

        /// <summary>The offered items (name, value).</summary>
        public List<NameValue> DataDictionaries { get; set; }
    }
}
