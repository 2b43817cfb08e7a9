using Jalrinix.ExtendPropertyManagement.ExtendProperties;

namespace Jalrinix.EquipmentManagement.ExtendRepository;

/// <summary>Queries over the extend-property table by property range.</summary>
public interface IExtendPlusRepository
{
    Task<IQueryable<ExtendProperty>> Query(string propertyRange, string tableName);
}
