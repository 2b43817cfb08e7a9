/*
 * Sample service whose two endpoints both return a fixed value of 42 and differ only in
 * authorization.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Jalrinix.EquipmentManagement.Samples;

public class SampleAppService : EquipmentManagementAppService, ISampleAppService
{
    public Task<SampleDto> GetAsync()
    {
        return Task.FromResult(new SampleDto
        {
            Value = 42
        });
    }

    /// <summary>
    /// Requires an authorized caller; GetAsync above carries no such attribute.
    /// </summary>
    [Authorize]
    public Task<SampleDto> GetAuthorizedAsync()
    {
        return Task.FromResult(new SampleDto
        {
            Value = 42
        });
    }
}
