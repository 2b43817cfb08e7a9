// Stand-in for the ExtendPropertyManagement module's ExtendPropertyCreateOrUpdateDto (the maker's module is not available here).
using System;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos
{
    public class ExtendPropertyCreateOrUpdateDto
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public Guid? ExtendPropertyTemplateId { get; set; }

        public Guid? ForeignKeyId { get; set; }

        public string ForeignTableName { get; set; }
    }
}
