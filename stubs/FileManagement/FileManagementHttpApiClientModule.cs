// Stand-in for the maker's FileManagement module (Jalrizo.FileManagement, not available here): its HTTP client module.
using Volo.Abp.Modularity;

namespace Jalrizo.FileManagement;

public class FileManagementHttpApiClientModule : AbpModule
{
}
