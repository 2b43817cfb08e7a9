/*
 * Runs as a background job that builds the device real-time tag spreadsheet for one tenant,
 * uploads it and tells the requesting user how it went. ExecuteAsync prepares a notification
 * addressed to RequestUserId in TenantId. Inside that tenant's scope it asks
 * DataSourceTagFileGeneratorHelper for the file and uploads it under a dated name through
 * RemoteFileHelper. It then sends the notification whether generation succeeded, returned nothing
 * or threw. The upload token reaches the user only as a notification property, so the client
 * depends on it to fetch the file.
 */
using Jalrinix.AbpExtensions.EpPlus;
using Jalrizo.Abp.Notification.Notifications;
using Jalrizo.FileManagement.Files;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;

namespace Jalrinix.EquipmentManagement.Devices;

/// <summary>
/// 设备标签文件后台任务
/// </summary>
public class DataSourceTagFileGenerator : AsyncBackgroundJob<DataSourceTagFileGeneratorArgs>, ITransientDependency
{
    private readonly DataSourceTagFileGeneratorHelper _dataSourceTagFileGeneratorHelper;
    private readonly RemoteFileHelper _remoteFileHelper;
    private readonly INotificationManagementAppService _notificationManagementAppService;

    public ICurrentTenant CurrentTenant { get; set; }
    public IClock Clock { get; set; }

    public DataSourceTagFileGenerator(
        RemoteFileHelper remoteFileHelper,
        INotificationManagementAppService notificationManagementAppService,
        DataSourceTagFileGeneratorHelper dataSourceTagFileGeneratorHelper)
    {
        _remoteFileHelper = remoteFileHelper;
        _notificationManagementAppService = notificationManagementAppService;
        _dataSourceTagFileGeneratorHelper = dataSourceTagFileGeneratorHelper;
    }


    public override async Task ExecuteAsync(DataSourceTagFileGeneratorArgs args)
    {
        // Built before any work so that every branch, including the catch, only adjusts severity
        // and message on this one object; title and message start as the same download text.
        SendNotificationDto notification = new()
        {
            //通知名
            NotificationName = Jalrizo.Abp.Notification.Notifications.NotificationDefinitionConsts.SystemNotificationDefinitionKeys.NotificationName,
            //通知谁
            UserIds = [new UserIdentifer(args.RequestUserId, args.TenantId)],
            Severity = NotificationSeverity.Info,
            Data = new MessageNotificationData("设备实时属性列表文件下载", "设备实时属性列表文件下载")//文字通知
            {
                BusinessType = "FileDownloadNotice",
            },
        };
        // Stays empty unless the upload succeeds, and is attached to the notification only in that
        // branch.
        string fileToken = "";

        try
        {
            //创建文件
            using (CurrentTenant.Change(args.TenantId))
            {
                // The tenant scope covers the helper's repository queries and the upload, and it
                // ends before the notification is sent.
                FileDto data =
                    await _dataSourceTagFileGeneratorHelper.GenDataSourceTagFileAsync(args.RootPath).ConfigureAwait(false);
                // A null result means the template file was not found under RootPath or could not be written.
                if (data is not null && !data.FilePath.IsNullOrWhiteSpace())
                {
                    // The stored name is built from the clock's current date in yyyy-MM-dd form
                    // plus .xlsx, replacing the helper's GUID file name, which has no extension.
                    fileToken = await _remoteFileHelper
                        .UploadAsync(data.FilePath, "设备实时数据标签-" + Clock.Now.ToString("yyyy-MM-dd") + ".xlsx").ConfigureAwait(false);
                    notification.Data.WithProp("FileToken", fileToken);
                    notification.Severity = NotificationSeverity.Success;
                }
                else
                {
                    notification.Data.Message = "文件生成失败！";
                    notification.Severity = NotificationSeverity.Error;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            // A thrown exception yields a warning, while a missing template or an unwritten file yields an error.
            notification.Severity = NotificationSeverity.Warn;
            notification.Data.Message = "文件生成失败！";
        }

        // Sent outside the try so that a failed generation still reaches the user; an exception
        // from SendAsync itself is not caught here.
        await _notificationManagementAppService.SendAsync(notification).ConfigureAwait(false);
    }
}

/// <summary>
/// 设备标签文件后台任务参数
/// </summary>
public class DataSourceTagFileGeneratorArgs
{
    /// <summary>
    /// Tenant whose devices are exported and to which the notified user belongs.
    /// </summary>
    public Guid? TenantId { get; set; }
    /// <summary>
    /// Folder that must contain Templates/DeviceDataSourceTags.xlsx; the temporary output is also
    /// written under its Templates folder.
    /// </summary>
    public string RootPath { get; set; }
    public Guid RequestUserId { get; set; }
}
