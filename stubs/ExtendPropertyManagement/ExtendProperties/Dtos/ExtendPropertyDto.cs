// Stand-in for the ExtendPropertyManagement module's ExtendPropertyDto (the maker's module is not available here).
using System;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    public class ExtendPropertyDto : ExtensibleFullAuditedEntityDto<Guid>
    {
        public Guid? TenantId { get; set; }

        public string FieldName { get; set; }

        public string EntityTypeName { get; set; }

        public string EntityId { get; set; }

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

        public string Name { get; set; }

        public Guid? ForeignKeyId { get; set; }

        public string ForeignTableName { get; set; }

        public Guid? ExtendPropertyTemplateId { get; set; }
    }
}
