/*
 * Declares two reads that both return a SampleDto.
 */
using Volo.Abp.Application.Services;

namespace Jalrinix.EquipmentManagement.Samples;

public interface ISampleAppService : IApplicationService
{
    Task<SampleDto> GetAsync();

    Task<SampleDto> GetAuthorizedAsync();
}
