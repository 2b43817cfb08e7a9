using System.Linq;
using System.Threading.Tasks;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.ExtendRepository;

/// <summary>
/// Queries over the extend-property table by property range.
/// </summary>
public interface IExtendPlusRepository
{
    /// <summary>
    /// The extend properties of table <paramref name="tableName"/> whose property type is the one named by
    /// <paramref name="propertyRange"/> (the type name, unicode-escaped as String2Unicode writes it).
    /// </summary>
    Task<IQueryable<ExtendProperty>> Query(string propertyRange, string tableName);
}
