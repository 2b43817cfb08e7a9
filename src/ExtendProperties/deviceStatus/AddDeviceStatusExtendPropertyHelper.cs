/*
 * Adds a built-in running-status property of the data-source type to devices that do not have one
 * yet. For each device id it reads the device's existing properties and skips the device if one
 * already has the fixed display name and description. Otherwise it looks up the base-data entry
 * named BaseDataName in the DeviceState category. It then creates the property through the app
 * service with a generated field name and a sort value one past the current property count.
 * Devices are handled one at a time in list order, and an empty list does nothing.
 */
using Jalrinix.Basals.BaseDatas;
using Jalrinix.Basals.BaseDatas.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Json;

namespace Jalrinix.EquipmentManagement.ExtendProperties.deviceStatus;

public class AddDeviceStatusExtendPropertyHelper : ITransientDependency
{
    private readonly IDeviceExtendPropertyAppService _deviceExtendPropertyAppService;
    private readonly IJsonSerializer _serializer;
    private readonly IBaseDataAppService _baseDataAppService;

    public AddDeviceStatusExtendPropertyHelper(IDeviceExtendPropertyAppService deviceExtendPropertyAppService, IJsonSerializer serializer,
     IBaseDataAppService baseDataAppService)
    {
        this._deviceExtendPropertyAppService = deviceExtendPropertyAppService;
        _serializer = serializer;
        this._baseDataAppService = baseDataAppService;
    }


    public const string CategoryName = "DeviceState";
    public const string BaseDataName = "设备状态";

    public async Task AddDeviceStatusExtendPropertyAsync(List<Guid> deviceIds)
    {

        foreach (var deviceId in deviceIds)
        {
            var properties = (await _deviceExtendPropertyAppService.GetDevicePropertiesAsync(new GetDevicePropertiesRequestDto
            {
                DeviceId = deviceId
            }).ConfigureAwait(false)).Items;
            // The display name and description together mark an existing status property, so
            // repeated events for the same device add it only once.
            if (properties.Any(x => x.DisplayName == "设备运行状态" && x.Description == "FMCS设备运行状态"))
            {
                continue;
            }

            var propertyCount = properties.Count();
            var dataTypeList = await _baseDataAppService.GetListByCategoryAsync(new GetListByCategoryInput() { Category = CategoryName })
       .ConfigureAwait(false);

            // The category must contain an entry with exactly this name; its Id becomes groupId.
            var dataType = dataTypeList.Items.FirstOrDefault(x => x.Name == BaseDataName);

            Dictionary<string, string> dataTypeId = new()
            {
                { "typeId", CategoryName },
                { "groupId", dataType.Id.ToString() }
            };

            // Produces compact camelCase JSON of the form
            // {"typeId":"DeviceState","groupId":"<entry id>"}, stored as the property's
            // DataTypeId.
            string serializeResult = _serializer.Serialize(dataTypeId, camelCase: true, indented: false);

            // Sort is the count plus one, e.g. a device with 4 properties gives the new property
            // sort 5.
            var addInput = new DeviceExtendPropertyCreateOrUpdateDto
            {
                DisplayName = "设备运行状态",
                FieldName = GenerateFieldName(),
                DataType = ExtendPropertyDataTypes.DataSource,
                DataTypeId = serializeResult,
                Description = "FMCS设备运行状态",
                DeviceId = deviceId,
                Sort = GetNextSort(propertyCount),
                Value = "1",
                PropertyType = DeviceModelManagement.ExtendProperties.ExtendPropertyType.property
            };
            //设置内置属性
            addInput.SetProperty("IsLocked", true);
            // Stored as extra properties on the DTO alongside IsLocked and sent with the create
            // request.
            addInput.SetProperty("decimal", 2);
            await _deviceExtendPropertyAppService.CreateNoAuthAsync(addInput).ConfigureAwait(false);
        }
    }

    private int GetNextSort(int sort)
    {
        return sort + 1;
    }

    /// <summary>
    /// 生成字段名称
    /// </summary>
    /// <returns></returns>
    private string GenerateFieldName()
    {
        // A 49-character alphabet that leaves out 0, 1, O, I, l and some other letters.
        string chars = "ABCDEFGHJKMNPQRSTWXYZabcdefhijkmnprstwxyz23456789";
        string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");

        Random random = new();
        StringBuilder randomPart = new();
        for (int i = 0; i < 15; i++)
        {
            int index = random.Next(chars.Length);
            randomPart.Append(chars[index]);
        }
        // The result is 33 characters: a leading 'a', the 17-digit local timestamp and 15 random
        // characters, so the name never starts with a digit.
        return $"a{timestamp}{randomPart}";
    }
}
