namespace Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;

/// <summary>A {[device].[field]} placeholder of a condition.</summary>
public class DevcieFieldConditionDescriptor
{
    public Guid DeviceId { get; set; }

    public Guid FieldId { get; set; }
}
