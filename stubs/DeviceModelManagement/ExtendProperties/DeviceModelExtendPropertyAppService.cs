// Stand-in for the DeviceModelManagement module's model-property service (the maker's module is not available here): serves data/device-models.json.
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.DeviceModels;
using Jalrinix.DeviceModelManagement.ExtendProperties.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Newtonsoft.Json.Linq;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.DeviceModelManagement.ExtendProperties
{
    public class DeviceModelExtendPropertyAppService : ApplicationService, IDeviceModelExtendPropertyAppService, ITransientDependency
    {
        public virtual Task<ListResultDto<DeviceModelExtendPropertyGroupDto>> GetDeviceModelExtendPropertyGroupsAsync(Guid deviceModelId)
        {
            var model = DeviceModelDataFile.Get(deviceModelId);

            var groups = model.Groups
                .OrderBy(x => x.Name)
                .Select(x => new DeviceModelExtendPropertyGroupDto
                {
                    Id = x.Id,
                    Name = x.Name,
                    Description = x.Description,
                    PropertyType = ParsePropertyType(x.PropertyType),
                    Properties = x.Properties
                        .OrderBy(p => p.Sort)
                        .Select(p => new ExtendPropertyGroupRelation { PropertyId = p.PropertyId, Sort = p.Sort })
                        .ToList()
                })
                .ToList();

            return Task.FromResult(new ListResultDto<DeviceModelExtendPropertyGroupDto>(groups));
        }

        public virtual Task<ListResultDto<DeviceModelExtendPropertyDto>> GetDeviceModelPropertiesAsync(GetDeviceModelPropertiesRequestDto input)
        {
            Check.NotNull(input, nameof(input));
            var model = DeviceModelDataFile.Get(input.DeviceModelId);

            var properties = model.Properties
                .OrderBy(x => x.Sort)
                .Select(x =>
                {
                    var dto = new DeviceModelExtendPropertyDto
                    {
                        Id = x.Id,
                        FieldName = x.FieldName,
                        DisplayName = x.DisplayName,
                        DataType = x.DataType,
                        Sort = x.Sort,
                        Value = x.Value,
                        Description = x.Description,
                        Editabled = x.Editabled,
                        Required = x.Required,
                        ListId = x.ListId,
                        DataTypeId = x.DataTypeId,
                        Unit = x.Unit,
                        MaxLimit = x.MaxLimit,
                        MinLimit = x.MinLimit
                    };
                    foreach (var extra in x.ExtraProperties ?? new())
                    {
                        dto.ExtraProperties[extra.Key] = extra.Value is JValue jValue ? jValue.Value
                            : extra.Value is JToken jToken ? jToken.ToString(Newtonsoft.Json.Formatting.None)
                            : extra.Value;
                    }

                    if (!x.PropertyType.IsNullOrWhiteSpace())
                    {
                        dto.ExtraProperties[ExtendPropertyTypeValue.ExtraPropertyName] = ParsePropertyType(x.PropertyType).ToString();
                    }
                    return dto;
                })
                .ToList();

            return Task.FromResult(new ListResultDto<DeviceModelExtendPropertyDto>(properties));
        }

        private static ExtendPropertyType ParsePropertyType(string value)
        {
            if (value.IsNullOrWhiteSpace())
            {
                return ExtendPropertyType.property;
            }

            return ExtendPropertyTypeValue.TryParse(value, out var propertyType)
                ? propertyType
                : throw new UserFriendlyException($"设备型号数据中的属性类型【{value}】无效。");
        }
    }
}
