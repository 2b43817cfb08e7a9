// Stand-in for the maker's Notification module (Jalrizo.Abp.Notification, not available here): a text notification's data.
using System.Collections.Generic;

namespace Jalrizo.Abp.Notification.Notifications;

/// <summary>文字通知数据</summary>
public class MessageNotificationData
{
    public string Title { get; set; }

    public string Message { get; set; }

    /// <summary>业务类型，例如 FileDownloadNotice</summary>
    public string BusinessType { get; set; }

    /// <summary>Extra values sent with the message (see <see cref="WithProp"/>).</summary>
    public Dictionary<string, object> Properties { get; set; } = new();

    public MessageNotificationData(string title, string message)
    {
        Title = title;
        Message = message;
    }

    /// <summary>Sets an extra value and returns this data.</summary>
    public MessageNotificationData WithProp(string key, object value)
    {
        Properties[key] = value;
        return this;
    }
}
