// Stand-in for the maker's AuditLog module (Jalrinix.AuditLog.Core, not available here): marks an audited operation.
using System;

namespace Jalrinix.AuditLog.Core;

/// <summary>审计日志：标记一个被审计的操作及其所属模块</summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class HdAuditLogAttribute : Attribute
{
    /// <summary>模块，例如 设备</summary>
    public string Module { get; }

    /// <summary>操作，例如 创建</summary>
    public string Action { get; }

    public HdAuditLogAttribute(string module, string action)
    {
        Module = module;
        Action = action;
    }
}
