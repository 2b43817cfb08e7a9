using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Newtonsoft.Json;
using Volo.Abp.ObjectMapping;

namespace Jalrinix.EquipmentManagement.EarlyWarnings
{
    /// <summary>
    /// 预警配置helper.
    /// </summary>
    public class DeviceEarlyWarningConfigureHepler
    {
        /// <summary>
        /// 创建实体Id.
        /// </summary>
        /// <param name="deviceId">设备Id.</param>
        /// <param name="extendPropertyId">扩展字段Id.</param>
        /// <returns>实体Id.</returns>
        public static Dictionary<string, string> CreateEntityId(Guid deviceId, Guid? extendPropertyId = null)
        {
            // Key order, with deviceId first and extendPropertyId second, sets the JSON text.
            // Lookups compare that text, so changing the order or key names would orphan stored
            // rules.
            var entityId = new Dictionary<string, string>
            {
                { "deviceId", deviceId.ToString() },
            };
            if (extendPropertyId != null)
            {
                // A nullable Guid's ToString gives the plain Guid text, which is what Guid.Parse
                // reads back on output.
                entityId.Add("extendPropertyId", extendPropertyId.ToString());
            }

            return entityId;
        }

        /// <summary>
        /// 从字符串创建实体Id.
        /// </summary>
        /// <param name="entityId">实体Id.</param>
        /// <returns>实体Id.</returns>
        public static Dictionary<string, string> CreateEntityIdFromString(string entityId)
        {
            // Input must be a JSON object of string values; other JSON fails or yields null, and
            // the caller then indexes it.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(entityId);
        }

        /// <summary>
        /// 从数据创建实体Id.
        /// </summary>
        /// <param name="entityId">实体Id.</param>
        /// <returns>实体Id.</returns>
        public static string CreateEntityIdString(Dictionary<string, string> entityId)
        {
            // Newtonsoft writes the keys in insertion order, for example
            // {"deviceId":"…","extendPropertyId":"…"}, and stored ids depend on that exact text.
            return JsonConvert.SerializeObject(entityId);
        }

        /// <summary>
        /// 创建映射输出.
        /// </summary>
        /// <param name="objectMapper">映射器.</param>
        /// <param name="dto">dto.</param>
        /// <returns>设备报警配置Dto.</returns>
        public static DeviceEarlyWarningConfigureDto CreateMapGetOutputDto(
            IObjectMapper objectMapper,
            EarlyWarningConfigureDto dto)
        {
            var deviceEarlyWarningConfigureDto =
                objectMapper.Map<EarlyWarningConfigureDto, DeviceEarlyWarningConfigureDto>(dto);
            try
            {
                // A rule on the device itself has no extendPropertyId key and comes back without a
                // field id; a bad value throws FormatException.
                deviceEarlyWarningConfigureDto.ExtendPropertyId =
                    CreateEntityIdFromString(dto.EntityId).TryGetValue("extendPropertyId", out var extendPropertyId) ? Guid.Parse(extendPropertyId) : null;
            }
            catch (Exception e)
            {
                // The exception is rethrown, so callers see a malformed id.
                throw e;
            }

            return deviceEarlyWarningConfigureDto;
        }

        /// <summary>
        /// 创建映射输出dto.
        /// </summary>
        /// <param name="objectMapper">映射器.</param>
        /// <param name="dtos">设备预警dto集合.</param>
        /// <returns>预警dto.</returns>
        public static List<DeviceEarlyWarningConfigureDto> CreateMapGetOutputDtos(
            IObjectMapper objectMapper,
            List<EarlyWarningConfigureDto> dtos)
        {
            return dtos.Select(x => CreateMapGetOutputDto(objectMapper, x)).ToList();
        }

        /// <summary>
        /// 解析条件.
        /// </summary>
        /// <param name="condition">条件.</param>
        /// <returns>设备扩展字段比较条件.</returns>
        public static Dictionary<string, DevcieFieldConditionDescriptor> ParseCondition(string condition)
        {
            var descList = new Dictionary<string, DevcieFieldConditionDescriptor>();
            try
            {
                // This matches {…} or %…% tokens lazily; the name group holds the text between the marks.
                var matches = Regex.Matches(condition, @"\{(?<name>.+?)\}|%(?<name>.+?)%");
                foreach (Match match in matches)
                {
                    // Each token is expected as "[deviceId].[fieldId]", with optional brackets; an
                    // example is {[a].[b]}, which splits into "[a]" and "[b]".
                    var parts = match.Groups["name"].Value.Split(@".");
                    var deviceId = Guid.Parse(parts[0].Replace("[", string.Empty).Replace("]", string.Empty));
                    var deviceFieldId = Guid.Parse(parts[1].Replace("[", string.Empty).Replace("]", string.Empty));

                    // Repeats of the same token keep one entry, and the caller's string Replace
                    // then covers every occurrence.
                    if (!descList.ContainsKey(match.Value))
                    {
                        // The whole matched text, braces included, becomes the key, so the
                        // replacement swaps out the full placeholder.
                        descList.Add(match.Value, new DevcieFieldConditionDescriptor { DeviceId = deviceId, FieldId = deviceFieldId });
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // The first bad token stops parsing without an error, leaving only the tokens read
            // before it; later placeholders stay unreplaced.
            return descList;
        }
    }
}
