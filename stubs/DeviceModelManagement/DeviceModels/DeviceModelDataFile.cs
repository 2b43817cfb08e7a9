// Stand-in storage of the DeviceModelManagement module (not available here): the device models kept in data/device-models.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalrinix.DeviceModelManagement.DeviceModels.Dtos;
using Newtonsoft.Json;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.DeviceModelManagement.DeviceModels
{
    internal static class DeviceModelDataFile
    {
        public static string FilePath => Path.Combine(AppContext.BaseDirectory, "data", "device-models.json");

        public static List<DeviceModelData> ReadAll()
        {
            if (!File.Exists(FilePath))
            {
                return new List<DeviceModelData>();
            }

            var content = JsonConvert.DeserializeObject<DeviceModelDataContent>(File.ReadAllText(FilePath));
            return content?.DeviceModels ?? new List<DeviceModelData>();
        }

        /// <summary>The model with that id; EntityNotFoundException when there is none.</summary>
        public static DeviceModelData Get(Guid id)
        {
            return ReadAll().FirstOrDefault(x => x.Id == id)
                   ?? throw new EntityNotFoundException(typeof(DeviceModelDto), id);
        }
    }

    internal class DeviceModelDataContent
    {
        public List<DeviceModelData> DeviceModels { get; set; } = new();
    }

    internal class DeviceModelData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public string Specification { get; set; }

        public string SystemType { get; set; }

        public string SystemTypeName { get; set; }

        public Guid? DeviceGroupId { get; set; }

        public List<DeviceModelPropertyData> Properties { get; set; } = new();

        public List<DeviceModelGroupData> Groups { get; set; } = new();
    }

    internal class DeviceModelPropertyData
    {
        public Guid Id { get; set; }

        public string FieldName { get; set; }

        public string DisplayName { get; set; }

        public string DataType { get; set; }

        /// <summary>Name of an ExtendPropertyType (property, History, String, BasalsAssetDevice).</summary>
        public string PropertyType { get; set; }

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

        public Dictionary<string, object> ExtraProperties { get; set; } = new();
    }

    internal class DeviceModelGroupData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>Name of an ExtendPropertyType.</summary>
        public string PropertyType { get; set; }

        public List<DeviceModelGroupPropertyData> Properties { get; set; } = new();
    }

    internal class DeviceModelGroupPropertyData
    {
        public Guid PropertyId { get; set; }

        public int Sort { get; set; }
    }
}
