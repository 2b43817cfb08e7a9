// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here): what the audit log is set up for.
using System;
using System.Collections.Generic;

namespace Jalrinix.AuditLog.Core;

public class HdAuditLogOptions
{
    public List<Type> AuditedTypes { get; } = new();
}
