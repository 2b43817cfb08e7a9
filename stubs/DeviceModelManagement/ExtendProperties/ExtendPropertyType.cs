// Stand-in for the DeviceModelManagement module's property-type enum (the maker's module is not available here).
namespace Jalrinix.DeviceModelManagement.ExtendProperties
{
    /// <summary>Kind of an extend property (or of a property group).</summary>
    public enum ExtendPropertyType
    {
        /// <summary>Plain (static) property.</summary>
        property,

        /// <summary>Realtime property: its value comes from a data-source tag.</summary>
        History,

        /// <summary>String property.</summary>
        String,

        /// <summary>Property of a device that is linked to a basal asset.</summary>
        BasalsAssetDevice
    }
}
