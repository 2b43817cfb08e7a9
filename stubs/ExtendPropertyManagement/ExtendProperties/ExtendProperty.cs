// Stand-in for the ExtendPropertyManagement module's ExtendProperty aggregate (the maker's module is not available here).
using System;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendProperty : FullAuditedAggregateRoot<Guid>, IMultiTenant, ISoftDelete
    {
        private const string IsLockedName = "IsLocked";
        private const string IsMineName = "IsMine";
        private const string ParentDeviceModelIdName = "ParentDeviceModelId";

        public virtual Guid? TenantId { get; protected set; }

        public virtual string FieldName { get; protected set; }

        public virtual string EntityTypeName { get; protected set; }

        public virtual string EntityId { get; protected set; }

        public virtual string DisplayName { get; protected set; }

        public virtual string DataType { get; protected set; }

        public virtual int Sort { get; set; }

        public virtual string Value { get; protected set; }

        public virtual string Description { get; protected set; }

        public virtual bool Editabled { get; protected set; }

        public virtual bool Required { get; protected set; }

        public virtual Guid? ListId { get; protected set; }

        public virtual string DataTypeId { get; protected set; }

        public virtual string Unit { get; protected set; }

        public virtual decimal? MaxLimit { get; protected set; }

        public virtual decimal? MinLimit { get; protected set; }

        /// <summary>Name of a property made from a template.</summary>
        public virtual string Name { get; protected set; }

        /// <summary>Id of the owner row when the property belongs to a foreign table.</summary>
        public virtual Guid? ForeignKeyId { get; protected set; }

        public virtual string ForeignTableName { get; protected set; }

        public virtual Guid? ExtendPropertyTemplateId { get; protected set; }

        protected ExtendProperty()
        {
        }

        public ExtendProperty(
            Guid id,
            string fieldName,
            string entityType,
            string entityId,
            string DisplayName,
            string DataType,
            int Sort,
            string Value,
            string Description,
            bool Editabled,
            bool Required,
            Guid? ListId,
            string DataTypeId,
            string Unit,
            decimal? MaxLimit,
            decimal? MinLimit,
            Guid? tenantId = null)
            : base(id)
        {
            FieldName = Check.NotNullOrWhiteSpace(fieldName, nameof(fieldName));
            EntityTypeName = entityType;
            EntityId = entityId;
            this.DisplayName = DisplayName;
            this.DataType = DataType;
            this.Sort = Sort;
            this.Value = Value;
            this.Description = Description;
            this.Editabled = Editabled;
            this.Required = Required;
            this.ListId = ListId;
            this.DataTypeId = DataTypeId;
            this.Unit = Unit;
            this.MaxLimit = MaxLimit;
            this.MinLimit = MinLimit;
            TenantId = tenantId;
        }

        public virtual void Update(
            Guid id,
            string fieldName,
            string entityTypeName,
            string entityId,
            string displayName,
            string dataType,
            int sort,
            string value,
            string description,
            bool editabled,
            bool required,
            Guid? listId,
            decimal? maxLimit,
            decimal? minLimit,
            string dataTypeId,
            string unit)
        {
            if (id != Id)
            {
                throw new ArgumentException($"Id {id} is not the id of extend property {Id}.", nameof(id));
            }

            FieldName = Check.NotNullOrWhiteSpace(fieldName, nameof(fieldName));
            EntityTypeName = entityTypeName;
            EntityId = entityId;
            DisplayName = displayName;
            DataType = dataType;
            Sort = sort;
            Value = value;
            Description = description;
            Editabled = editabled;
            Required = required;
            ListId = listId;
            MaxLimit = maxLimit;
            MinLimit = minLimit;
            DataTypeId = dataTypeId;
            Unit = unit;
        }

        /// <summary>Ties a property made from a template to its owner row.</summary>
        internal void SetForeign(string foreignTableName, Guid foreignKeyId, Guid templateId, string name)
        {
            ForeignTableName = foreignTableName;
            ForeignKeyId = foreignKeyId;
            ExtendPropertyTemplateId = templateId;
            Name = name;
        }

        /// <summary>Sets the value (and name) of a property made from a template.</summary>
        internal void SetTemplateValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public virtual ExtendProperty SetPropertyType(ExtendPropertyType propertyType)
        {
            ExtraProperties[ExtendPropertyTypeValue.ExtraPropertyName] = propertyType.ToString();
            return this;
        }

        public virtual ExtendPropertyType GetPropertyType()
        {
            return ExtraProperties.TryGetValue(ExtendPropertyTypeValue.ExtraPropertyName, out var value)
                   && ExtendPropertyTypeValue.TryParse(value, out var propertyType)
                ? propertyType
                : ExtendPropertyType.property;
        }

        /// <summary>A realtime property (type History) takes its value from a data-source tag.</summary>
        public virtual bool IsRealtimeProperty()
        {
            return GetPropertyType() == ExtendPropertyType.History;
        }

        public virtual ExtendProperty SetIsLocked(bool isLocked)
        {
            ExtraProperties[IsLockedName] = isLocked;
            return this;
        }

        public virtual bool? GetIsLocked()
        {
            return ExtraPropertyValues.GetBool(ExtraProperties, IsLockedName);
        }

        public virtual ExtendProperty SetIsMine(bool isMine)
        {
            ExtraProperties[IsMineName] = isMine;
            return this;
        }

        public virtual bool? GetIsMine()
        {
            return ExtraPropertyValues.GetBool(ExtraProperties, IsMineName);
        }

        public virtual ExtendProperty SetParentDeviceModelId(Guid deviceModelId)
        {
            ExtraProperties[ParentDeviceModelIdName] = deviceModelId.ToString();
            return this;
        }
    }
}
