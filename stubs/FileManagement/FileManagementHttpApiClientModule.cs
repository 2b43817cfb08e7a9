// Stand-in for the maker's FileManagement module (Jalrizo.FileManagement, not available here): its HTTP client module.
using Volo.Abp.Modularity;

namespace Jalrizo.FileManagement;

/// <summary>
/// File management client module; RemoteFileHelper stores files in a local folder instead of the remote service.
/// </summary>
public class FileManagementHttpApiClientModule : AbpModule
{
}
