using System.Text.RegularExpressions;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.EquipmentManagement.ExtendRepository;

/// <summary><see cref="IExtendPlusRepository"/> over the extend-property repository.</summary>
public class ExtendPlusRepository : IExtendPlusRepository, ITransientDependency
{
    /// <summary>The table that holds the extend properties.</summary>
    public const string ExtendPropertyTableName = "ExtendPropertyManagementExtendProperties";

    private readonly IExtendPropertyRepository _extendPropertyRepository;

    public ExtendPlusRepository(IExtendPropertyRepository extendPropertyRepository)
    {
        _extendPropertyRepository = extendPropertyRepository;
    }

    public virtual async Task<IQueryable<ExtendProperty>> Query(string propertyRange, string tableName)
    {
        // The table name matches ignoring case.
        if (!string.Equals(tableName, ExtendPropertyTableName, StringComparison.OrdinalIgnoreCase))
        {
            throw new NotSupportedException($"Table {tableName} holds no extend properties.");
        }

        // A null range is treated as empty text.
        var propertyTypeName = DecodeUnicode(propertyRange ?? string.Empty);
        var query = await _extendPropertyRepository.GetQueryableAsync().ConfigureAwait(false);
        // Keeps the properties whose type name text equals the decoded range.
        return query.Where(x => x.GetPropertyType().ToString() == propertyTypeName);
    }

    /// <summary>Turns every \uXXXX escape back into its character ("\u0053\u0074" → "St").</summary>
    protected static string DecodeUnicode(string value)
    {
        return Regex.Replace(value, @"\\u([0-9a-fA-F]{4})",
            m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }
}
