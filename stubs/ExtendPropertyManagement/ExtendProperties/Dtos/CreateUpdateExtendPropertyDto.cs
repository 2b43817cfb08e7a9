// Stand-in for the ExtendPropertyManagement module's CreateUpdateExtendPropertyDto (the maker's module is not available here).
using System;
using System.Collections.Generic;
using Volo.Abp.Data;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    public class CreateUpdateExtendPropertyDto
    {
        public string FieldName { get; set; }

        public string EntityTypeName { get; set; }

        public Dictionary<string, string> EntityId { get; set; }

        public string DisplayName { get; set; }

        public string DataType { get; set; }

        public int Sort { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public bool Editabled { get; set; }

        public bool Required { get; set; }

        public Guid? ListId { get; set; }

        public string DataTypeId { get; set; }

        public string Unit { get; set; }

        public decimal? MaxLimit { get; set; }

        public decimal? MinLimit { get; set; }

        /// <summary>Copied onto the property's extra properties.</summary>
        public ExtraPropertyDictionary ExtraProperties { get; set; } = new();
    }
}
