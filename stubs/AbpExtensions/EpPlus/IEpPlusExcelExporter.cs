// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here): the EPPlus list exporter.
using System.Collections.Generic;

namespace Jalrinix.AbpExtensions.EpPlus;

/// <summary>Excel 导出</summary>
public interface IEpPlusExcelExporter
{
    FileDto ExportToFile<T>(string fileName, string sheetName, List<T> items, Dictionary<string, string> header);
}
