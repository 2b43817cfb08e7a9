namespace Jalrinix.EquipmentManagement.Localization;

/// <summary>
/// The module's texts: Localization/EquipmentManagement/{culture}.json, embedded in this assembly.
/// </summary>
public class EquipmentManagementResource
{
}
