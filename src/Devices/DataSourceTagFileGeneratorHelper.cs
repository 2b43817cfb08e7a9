/*
 * Produces the real-time tag spreadsheet from an Excel template. It checks that the template
 * exists under the given root and reserves a GUID-named temporary file next to it. It then loads
 * the template with EPPlus, writes one row for each real-time extended property of every device,
 * and saves the result to the temporary path. Device and tag data come from
 * IDeviceDapperRepository and properties from IDeviceExtendPropertyManager, both injected as
 * properties. Exceptions raised while copying, filling or saving are logged and turned into a null
 * result, and the temporary file is removed.
 */
using Jalrinix.AbpExtensions.EpPlus;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using OfficeOpenXml;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.IO;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// 设备实时数据标签助手
/// </summary>
public class DataSourceTagFileGeneratorHelper : ITransientDependency
{
    /// <summary>
    /// Stays the no-op logger set in the constructor until a real one is injected.
    /// </summary>
    public ILogger<DataSourceTagFileGeneratorHelper> Logger { get; set; }
    public IGuidGenerator GuidGenerator { get; set; }

    public IDeviceDapperRepository DeviceDapperRepository { get; set; }

    public IDeviceExtendPropertyManager DeviceExtendPropertyManager { get; set; }


    /// <summary>
    /// Resolved against the rootPath argument, e.g. rootPath "/app" gives
    /// "/app/Templates/DeviceDataSourceTags.xlsx".
    /// </summary>
    protected const string DataSourceTagTemplateFileName = "Templates/DeviceDataSourceTags.xlsx";

    public DataSourceTagFileGeneratorHelper()
    {
        Logger = NullLogger<DataSourceTagFileGeneratorHelper>.Instance;
    }

    /// <summary>
    /// Returns null when the template is missing or the file could not be written; otherwise a DTO
    /// pointing at the temp path.
    /// </summary>
    public async Task<FileDto> GenDataSourceTagFileAsync(string rootPath)
    {
        string filePath = Path.Combine(rootPath, DataSourceTagTemplateFileName);
        if (!File.Exists(filePath))
        {
            // The default of FileDto is null, which the caller treats as a generation failure.
            return default;
        }

        // The template's own folder, so the output lands beside the template.
        string templateFolder = Path.Combine(rootPath, "Templates");

        DirectoryHelper.CreateIfNotExists(templateFolder);

        // The temporary name is a bare GUID with no extension, so each run writes to a new path.
        string tempPath = Path.Combine(templateFolder, GuidGenerator.Create().ToString());

        try
        {
            // File.Copy throws if tempPath already exists; that exception lands in the catch and
            // yields null.
            File.Copy(filePath, tempPath);

            // EPPlus requires a license context to be set before an ExcelPackage is created.
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
            // The package is read from the template path, not from the copy; output is written
            // only by SaveAsAsync to tempPath.
            using (var package = new ExcelPackage(new FileInfo(filePath)))
            {
                // 获取所有设备数据
                var devices = await DeviceDapperRepository.GetListWithRealtimePropertiesAsync().ConfigureAwait(false);

                //获取已打开的工作簿，进行sheet读取。
                var workbook = package.Workbook;
                // Only the first worksheet of the template is filled.
                var worksheet = workbook.Worksheets[0];

                // Incremented before each write, so the first data row is 3 and rows 1 and 2 keep
                // the template's content.
                int currentRow = 2;

                // 为每个设备准备数据
                for (int i = 0; i < devices.Count; i++)
                {
                    // A device with no real-time properties contributes no rows.
                    var device = devices[i];

                    // 获取数据源标签
                    var dataSourceTags = await DeviceDapperRepository.GetDataSourceTagsAsync(device.Id).ConfigureAwait(false);

                    // 获取扩展属性
                    var properties = await DeviceExtendPropertyManager.GetExtendPropertiesAsync(device).ConfigureAwait(false);

                    // 获取属性分组信息
                    await DeviceExtendPropertyManager.GetExtendPropertiesGroupAsync(device, DeviceModelManagement.ExtendProperties.ExtendPropertyType.property).ConfigureAwait(false);

                    // 筛选实时属性
                    var realtimeProperties = properties.Where(x => x.IsRealtimeProperty()).ToList();

                    // 逐属性写入Excel
                    foreach (var property in realtimeProperties)
                    {
                        // For two devices with 2 and 3 real-time properties, rows 3–4 hold the
                        // first device and rows 5–7 the second.
                        currentRow += 1;

                        // Columns 1–4 identify the device and property and are colored dark red;
                        // columns 5–6 carry the tag mapping and keep the template's style.
                        worksheet.Cells[currentRow, 1].Value = device.Id.ToString();
                        worksheet.Cells[currentRow, 1].Style.Font.Color.SetColor(System.Drawing.Color.DarkRed);

                        worksheet.Cells[currentRow, 2].Value = (device.Name + "(" + device.Code + ")");
                        worksheet.Cells[currentRow, 2].Style.Font.Color.SetColor(System.Drawing.Color.DarkRed);

                        worksheet.Cells[currentRow, 3].Value = property.DisplayName;
                        worksheet.Cells[currentRow, 3].Style.Font.Color.SetColor(System.Drawing.Color.DarkRed);

                        worksheet.Cells[currentRow, 4].Value = property.Id.ToString();
                        worksheet.Cells[currentRow, 4].Style.Font.Color.SetColor(System.Drawing.Color.DarkRed);

                        // Matches a tag to the property by FiledId; when no tag matches, columns 5
                        // and 6 are set to null and appear empty.
                        var dataSourceTag = dataSourceTags.FirstOrDefault(x => x.FiledId == property.Id);
                        worksheet.Cells[currentRow, 5].Value = dataSourceTag?.DataGroup;
                        worksheet.Cells[currentRow, 6].Value = dataSourceTag?.TagId;
                    }
                }

                // 保存文件 - 使用异步方式
                await package.SaveAsAsync(new FileInfo(tempPath)).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            // 清理临时文件
            FileHelper.DeleteIfExists(tempPath);
            // By this point the partly written temporary file has already been deleted.
            Logger.LogException(ex);
            return default;
        }

        // FileName is the GUID part of tempPath without .xlsx; the caller supplies its own name
        // when uploading.
        return new FileDto()
        {
            FilePath = tempPath,
            FileName = Path.GetFileName(tempPath),
            FileType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
        };
    }
}
