// Stand-in for the ExtendPropertyManagement module's domain service (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Newtonsoft.Json;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendPropertyManager : IExtendPropertyManager, ITransientDependency
    {
        private static readonly JsonSerializer KeySerializer =
            JsonSerializer.Create(new JsonSerializerSettings { Formatting = Formatting.None });

        private readonly IExtendPropertyRepository _propertyRepository;
        private readonly IExtendPropertyTemplateRepository _templateRepository;
        private readonly IGuidGenerator _guidGenerator;
        private readonly ICurrentTenant _currentTenant;

        public ExtendPropertyManager(
            IExtendPropertyRepository propertyRepository,
            IExtendPropertyTemplateRepository templateRepository,
            IGuidGenerator guidGenerator,
            ICurrentTenant currentTenant)
        {
            _propertyRepository = propertyRepository;
            _templateRepository = templateRepository;
            _guidGenerator = guidGenerator;
            _currentTenant = currentTenant;
        }

        public string ToEntityId(Dictionary<string, string> keys)
        {
            Check.NotNull(keys, nameof(keys));

            using var writer = new StringWriter(CultureInfo.InvariantCulture);
            KeySerializer.Serialize(writer, keys);
            return writer.ToString();
        }

        public async Task CreatesOrUpdateByTemplateAsync(List<ExtendPropertyCreateOrUpdateDto> inputs)
        {
            Check.NotNull(inputs, nameof(inputs));

            foreach (var input in inputs)
            {
                ExtendProperty property = null;
                if (input.Id.HasValue && input.Id.Value != Guid.Empty)
                {
                    property = await _propertyRepository.FindAsync(input.Id.Value);
                }

                if (property == null && input.ForeignKeyId.HasValue && input.ExtendPropertyTemplateId.HasValue)
                {
                    property = await _propertyRepository.FirstOrDefaultAsync(x =>
                        x.ForeignKeyId == input.ForeignKeyId &&
                        x.ForeignTableName == input.ForeignTableName &&
                        x.ExtendPropertyTemplateId == input.ExtendPropertyTemplateId);
                }

                if (property != null)
                {
                    property.SetTemplateValue(input.Name.IsNullOrWhiteSpace() ? property.Name : input.Name, input.Value);
                    await _propertyRepository.UpdateAsync(property, true);
                    continue;
                }

                if (!input.ForeignKeyId.HasValue)
                {
                    throw new UserFriendlyException("扩展属性缺少所属数据的ID（ForeignKeyId）。");
                }

                var template = await GetTemplateAsync(input.ExtendPropertyTemplateId);
                property = CreateFromTemplate(template, input.ForeignTableName ?? template.ForeignTableName,
                    input.ForeignKeyId.Value, input.Name, input.Value);
                await _propertyRepository.InsertAsync(property, true);
            }
        }

        public async Task CreateExtendPropertysByTemplates(Guid foreignKeyId, List<ExtendPropertyDto> inputs)
        {
            Check.NotNull(inputs, nameof(inputs));

            var properties = new List<ExtendProperty>();
            foreach (var input in inputs)
            {
                var template = await GetTemplateAsync(input.ExtendPropertyTemplateId);
                properties.Add(CreateFromTemplate(template, template.ForeignTableName, foreignKeyId, input.Name, input.Value));
            }

            await _propertyRepository.InsertManyAsync(properties, true);
        }

        private async Task<ExtendPropertyTemplate> GetTemplateAsync(Guid? templateId)
        {
            if (!templateId.HasValue)
            {
                throw new UserFriendlyException("扩展属性缺少模板ID（ExtendPropertyTemplateId）。");
            }

            return await _templateRepository.GetAsync(templateId.Value);
        }

        private ExtendProperty CreateFromTemplate(ExtendPropertyTemplate template, string foreignTableName, Guid foreignKeyId,
            string name, string value)
        {
            if (template.IsRequired == true && value.IsNullOrWhiteSpace())
            {
                throw new UserFriendlyException($"扩展属性【{template.Name}】必须填写。");
            }

            var displayName = name.IsNullOrWhiteSpace() ? template.Name : name;
            var property = new ExtendProperty(
                _guidGenerator.Create(),
                template.Name,
                foreignTableName,
                ToEntityId(new Dictionary<string, string> { { "Id", foreignKeyId.ToString() } }),
                displayName,
                template.FormType.IsNullOrWhiteSpace() ? ExtendPropertyDataTypes.String : template.FormType,
                0,
                value,
                template.Description,
                true,
                template.IsRequired ?? false,
                null,
                null,
                null,
                null,
                null,
                _currentTenant.Id);
            property.SetForeign(foreignTableName, foreignKeyId, template.Id, displayName);
            return property;
        }
    }
}
