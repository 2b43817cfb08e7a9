/*
 * Empty type that keys the localization resource registered in the contracts module.
 */
namespace Jalrinix.EquipmentManagement.Localization;

public class EquipmentManagementResource
{
}
