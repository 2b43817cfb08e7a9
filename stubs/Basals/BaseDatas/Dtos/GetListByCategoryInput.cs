// Stand-in for the maker's Basals module (base data / data dictionary, not available here): list request by category.
namespace Jalrinix.Basals.BaseDatas.Dtos;

public class GetListByCategoryInput
{
    public string Category { get; set; }
}
