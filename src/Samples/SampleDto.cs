/*
 * A sample result holding a single integer.
 */
namespace Jalrinix.EquipmentManagement.Samples;

public class SampleDto
{
    public int Value { get; set; }
}
