// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here):
// the audit data writer this module takes in; it calls none of its members, so none are given.
namespace Jalrinix.AuditLog.Core.DataWriter;

/// <summary>审计日志数据写入</summary>
public interface IHdAuditLogDataWriter
{
}
