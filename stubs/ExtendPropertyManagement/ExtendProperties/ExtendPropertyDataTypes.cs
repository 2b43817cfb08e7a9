// Stand-in for the ExtendPropertyManagement module's data-type names of an extend property (the maker's module is not available here).
namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    /// <summary>Values of ExtendProperty.DataType.</summary>
    public static class ExtendPropertyDataTypes
    {
        public const string String = "String";

        public const string Number = "Number";

        public const string Integer = "Integer";

        public const string Boolean = "Boolean";

        public const string DateTime = "DateTime";

        /// <summary>A choice from a list (ExtendProperty.ListId).</summary>
        public const string List = "List";

        public const string DataSource = "DataSource";
    }
}
