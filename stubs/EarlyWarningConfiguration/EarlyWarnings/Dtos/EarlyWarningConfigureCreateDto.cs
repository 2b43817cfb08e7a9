// Stand-in for the maker's EarlyWarningConfiguration module (not available here): input to create a rule.
namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;

public class EarlyWarningConfigureCreateDto
{
    public string Name { get; set; }

    public string EntityTypeName { get; set; }

    public string EntityId { get; set; }

    public string Condition { get; set; }
}
