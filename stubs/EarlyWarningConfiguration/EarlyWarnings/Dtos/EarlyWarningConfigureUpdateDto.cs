// Stand-in for the maker's EarlyWarningConfiguration module (not available here): input to update a rule (its owner stays).
namespace Jalrinix.EarlyWarningConfiguration.EarlyWarnings.Dtos;

public class EarlyWarningConfigureUpdateDto
{
    public string Name { get; set; }

    public string Condition { get; set; }
}
