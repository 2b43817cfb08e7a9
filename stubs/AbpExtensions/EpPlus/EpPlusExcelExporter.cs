// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here):
// writes a real xlsx with EPPlus 4.5.3.3 into <temp>/excel-exports/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OfficeOpenXml;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.AbpExtensions.EpPlus;

public class EpPlusExcelExporter : IEpPlusExcelExporter, ITransientDependency
{
    public const string XlsxContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    public FileDto ExportToFile<T>(string fileName, string sheetName, List<T> items, Dictionary<string, string> header)
    {
        Check.NotNull(header, nameof(header));

        var name = string.IsNullOrWhiteSpace(fileName) ? "export" : Path.GetFileName(fileName);
        if (!name.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
        {
            name += ".xlsx";
        }

        var folder = Path.Combine(Path.GetTempPath(), "excel-exports");
        Directory.CreateDirectory(folder);
        var filePath = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xlsx");

        var columns = header.ToList();
        var properties = columns
            .Select(c => typeof(T).GetProperty(c.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
            .ToList();

        using (var package = new ExcelPackage())
        {
            var worksheet = package.Workbook.Worksheets.Add(string.IsNullOrWhiteSpace(sheetName) ? "Sheet1" : sheetName);
            for (var col = 0; col < columns.Count; col++)
            {
                worksheet.Cells[1, col + 1].Value = columns[col].Value;
                worksheet.Cells[1, col + 1].Style.Font.Bold = true;
            }

            var row = 2;
            foreach (var item in items ?? new List<T>())
            {
                for (var col = 0; col < columns.Count; col++)
                {
                    var property = properties[col];
                    worksheet.Cells[row, col + 1].Value = item == null || property == null
                        ? null
                        : ToCellValue(property.GetValue(item));
                }

                row++;
            }

            package.SaveAs(new FileInfo(filePath));
        }

        return new FileDto
        {
            FilePath = filePath,
            FileName = name,
            FileType = XlsxContentType
        };
    }

    private static object ToCellValue(object value)
    {
        return value switch
        {
            null => null,
            string s => s,
            bool or byte or short or int or long or float or double or decimal or DateTime => value,
            Enum e => e.ToString(),
            _ => value.ToString()
        };
    }
}
