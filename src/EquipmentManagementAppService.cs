/*
 * Base class for the module's application services: it points localization at
 * EquipmentManagementResource and object mapping at this module's AutoMapper context.
 */
using Jalrinix.EquipmentManagement.Localization;
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement;

/* Inherit your application services from this class.
 */
public abstract class EquipmentManagementAppService : ApplicationService
{
    protected EquipmentManagementAppService()
    {
        LocalizationResource = typeof(EquipmentManagementResource);
        ObjectMapperContext = typeof(EquipmentManagementApplicationModule);
    }
}
