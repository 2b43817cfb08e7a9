// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here): the registered audit data writer.
using Volo.Abp.DependencyInjection;

namespace Jalrinix.AuditLog.Core.DataWriter;

public class HdAuditLogDataWriter : IHdAuditLogDataWriter, ITransientDependency
{
}
