// Stand-in for the ExtendPropertyManagement module's ExtendPropertyTemplate aggregate (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendPropertyTemplate : FullAuditedAggregateRoot<Guid>, IMultiTenant, ISoftDelete
    {
        private const string ParentIdName = "ParentId";
        private const string ParentDeviceModelIdName = "ParentDeviceModelId";

        public virtual Guid? TenantId { get; protected set; }

        public virtual string EntityId { get; protected set; }

        public virtual string EntityTypeName { get; protected set; }

        public virtual string Name { get; protected set; }

        public virtual string Description { get; protected set; }

        /// <summary>The properties of the group, each with its place.</summary>
        public virtual List<ExtendPropertyTemplateRelation> Properties { get; protected set; } = new();

        public virtual Guid? ExtendPropertyModelId { get; protected set; }

        public virtual ExtendPropertyModel ExtendPropertyModel { get; protected set; }

        public virtual string ForeignTableName { get; protected set; }

        public virtual string FormType { get; protected set; }

        public virtual bool? IsRequired { get; protected set; }

        /// <summary>Code of the data-dictionary type whose items a form item offers.</summary>
        public virtual string DataDictionaryType { get; protected set; }

        protected ExtendPropertyTemplate()
        {
        }

        public ExtendPropertyTemplate(Guid id, string entityId, string entityType, string name, string description,
            Guid? tenantId = null)
            : base(id)
        {
            EntityId = entityId;
            EntityTypeName = entityType;
            SetName(name);
            Description = description;
            TenantId = tenantId;
        }

        public virtual ExtendPropertyTemplate SetName(string name)
        {
            Name = Check.NotNullOrWhiteSpace(name, nameof(name));
            return this;
        }

        public virtual ExtendPropertyTemplate SetDescription(string description)
        {
            Description = description;
            return this;
        }

        public virtual ExtendPropertyTemplate SetEntity(string entityTypeName)
        {
            EntityTypeName = entityTypeName;
            return this;
        }

        public virtual ExtendPropertyTemplate AddProperty(Guid propertyId, int sort)
        {
            var relation = Properties.FirstOrDefault(x => x.PropertyId == propertyId);
            if (relation == null)
            {
                Properties.Add(new ExtendPropertyTemplateRelation(propertyId, sort));
            }
            else
            {
                relation.Sort = sort;
            }

            return this;
        }

        public virtual ExtendPropertyTemplate RemoveProperty(Guid propertyId)
        {
            Properties.RemoveAll(x => x.PropertyId == propertyId);
            return this;
        }

        public virtual ExtendPropertyTemplate SetPropertySort(Guid propertyId, int sort)
        {
            var relation = Properties.FirstOrDefault(x => x.PropertyId == propertyId)
                           ?? throw new BusinessException(message: $"Property {propertyId} is not in group {Name}.");
            relation.Sort = sort;
            return this;
        }

        public virtual ExtendPropertyTemplate SetProperties(ExtendPropertyType propertyType, Guid deviceModelId, Guid parentId)
        {
            ExtraProperties[ExtendPropertyTypeValue.ExtraPropertyName] = propertyType.ToString();
            ExtraProperties[ParentDeviceModelIdName] = deviceModelId.ToString();
            ExtraProperties[ParentIdName] = parentId.ToString();
            return this;
        }

        /// <summary>The model group this group was copied from, if any.</summary>
        public virtual Guid? GetParentId()
        {
            return ExtraPropertyValues.GetGuid(ExtraProperties, ParentIdName);
        }

        public virtual ExtendPropertyType GetPropertyType()
        {
            if (ExtraProperties.TryGetValue(ExtendPropertyTypeValue.ExtraPropertyName, out var value)
                && ExtendPropertyTypeValue.TryParse(value, out var stored))
            {
                return stored;
            }

            var parts = EntityTypeName?.Split('|');
            if (parts != null && parts.Length > 2 && ExtendPropertyTypeValue.TryParse(parts[2], out var named))
            {
                return named;
            }

            return ExtendPropertyType.property;
        }
    }
}
