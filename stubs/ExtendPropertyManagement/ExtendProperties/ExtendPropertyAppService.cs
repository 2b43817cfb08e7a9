// Stand-in for the ExtendPropertyManagement module's application service (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public class ExtendPropertyAppService : ApplicationService, IExtendPropertyAppService, ITransientDependency
    {
        private const string DeviceEntityTypeName = "Jalrinix.EquipmentManagement.Devices.Device";

        private readonly IExtendPropertyRepository _propertyRepository;
        private readonly IExtendPropertyManager _propertyManager;

        public ExtendPropertyAppService(IExtendPropertyRepository propertyRepository, IExtendPropertyManager propertyManager)
        {
            _propertyRepository = propertyRepository;
            _propertyManager = propertyManager;
            ObjectMapperContext = typeof(ExtendPropertyManagementApplicationModule);
        }

        public virtual async Task<ExtendPropertyDto> GetAsync(Guid id)
        {
            var entity = await _propertyRepository.GetAsync(id);
            return ObjectMapper.Map<ExtendProperty, ExtendPropertyDto>(entity);
        }

        public virtual async Task<ExtendPropertyDto> UpdateAsync(Guid id, CreateUpdateExtendPropertyDto input)
        {
            Check.NotNull(input, nameof(input));

            var entity = await _propertyRepository.GetAsync(id);
            var entityId = input.EntityId == null ? entity.EntityId : _propertyManager.ToEntityId(input.EntityId);
            entity.Update(id, input.FieldName, input.EntityTypeName ?? entity.EntityTypeName, entityId,
                input.DisplayName, input.DataType, input.Sort, input.Value, input.Description,
                input.Editabled, input.Required, input.ListId, input.MaxLimit, input.MinLimit,
                input.DataTypeId, input.Unit);

            if (input.ExtraProperties != null)
            {
                foreach (var item in input.ExtraProperties)
                {
                    entity.ExtraProperties[item.Key] = item.Value;
                }
            }

            entity = await _propertyRepository.UpdateAsync(entity, true);
            return ObjectMapper.Map<ExtendProperty, ExtendPropertyDto>(entity);
        }

        public virtual async Task DeleteAsync(Guid id)
        {
            await _propertyRepository.DeleteAsync(id);
        }

        public virtual async Task<List<ExtendProperty>> GetExtendPropertysWithBool(ExtendPropertyType rangeType,
            List<string> entityIds, bool onlyRealtime, Guid? filterMinId = null)
        {
            entityIds ??= new List<string>();
            var list = (await GetRangeQueryableAsync(rangeType))
                .Where(x => entityIds.Contains(x.EntityId))
                .Where(x => !onlyRealtime || x.IsRealtimeProperty())
                .ToList();
            if (filterMinId.HasValue)
            {
                list = list.Where(x => x.Id.CompareTo(filterMinId.Value) > 0).ToList();
            }

            return list.OrderBy(x => x.Id).ToList();
        }

        public virtual async Task<IQueryable<ExtendProperty>> GetExtendPropertyQueryables(ExtendPropertyType rangeType,
            string fieldName)
        {
            return (await GetRangeQueryableAsync(rangeType))
                .Where(x => x.IsRealtimeProperty())
                .Where(x => fieldName == null || fieldName == "" || x.FieldName == fieldName);
        }

        protected virtual async Task<IQueryable<ExtendProperty>> GetRangeQueryableAsync(ExtendPropertyType rangeType)
        {
            var query = await _propertyRepository.GetQueryableAsync();
            return rangeType == ExtendPropertyType.BasalsAssetDevice
                ? query.Where(x => x.EntityTypeName == DeviceEntityTypeName)
                : query.Where(x => x.GetPropertyType() == rangeType);
        }
    }
}
