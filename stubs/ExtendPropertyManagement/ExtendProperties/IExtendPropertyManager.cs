// Stand-in for the ExtendPropertyManagement module's domain service (the maker's module is not available here).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;

namespace Jalrinix.ExtendPropertyManagement.ExtendProperties
{
    public interface IExtendPropertyManager
    {
        string ToEntityId(Dictionary<string, string> keys);

        Task CreatesOrUpdateByTemplateAsync(List<ExtendPropertyCreateOrUpdateDto> inputs);

        Task CreateExtendPropertysByTemplates(Guid foreignKeyId, List<ExtendPropertyDto> inputs);
    }
}
