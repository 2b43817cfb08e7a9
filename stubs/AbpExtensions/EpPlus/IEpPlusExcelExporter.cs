// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here): the EPPlus list exporter.
using System.Collections.Generic;

namespace Jalrinix.AbpExtensions.EpPlus;

/// <summary>
/// Excel 导出
/// </summary>
public interface IEpPlusExcelExporter
{
    /// <summary>
    /// Writes <paramref name="items"/> to a new xlsx file: row 1 holds the header texts, then one row
    /// per item with the values of the properties named by the header keys.
    /// </summary>
    FileDto ExportToFile<T>(string fileName, string sheetName, List<T> items, Dictionary<string, string> header);
}
