// Stand-in for the ExtendPropertyManagement module's domain service (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public interface IExtendPropertyManager
    {
        /// <summary>
        /// The stored owner key of a property: the key parts as compact JSON, e.g. {"Id":"&lt;guid&gt;"}.
        /// </summary>
        string ToEntityId(Dictionary<string, string> keys);

        /// <summary>
        /// Updates each item whose Id names a property (or whose owner row already has a property from that template),
        /// else creates a property from the item's template for the owner row.
        /// </summary>
        Task CreatesOrUpdateByTemplateAsync(List<ExtendPropertyCreateOrUpdateDto> inputs);

        /// <summary>
        /// Creates, for the row <paramref name="foreignKeyId"/>, a property from each item's template with the item's name and value.
        /// </summary>
        Task CreateExtendPropertysByTemplates(Guid foreignKeyId, List<ExtendPropertyDto> inputs);
    }
}
