namespace Jalrinix.EquipmentManagement.Devices.Dtos;

/// <summary>批量导入数据源点位</summary>
public class ImportDataSourceTagsDto
{
    public List<ImportDataSourceTagDto> Items { get; set; } = new();

    /// <summary>True: a row replaces the tag bound to its property; false: it adds another.</summary>
    public bool IsUpdate { get; set; }
}
