// Stand-in for the maker's Coder module (code numbering service, not available here):
// numbers codes in memory, one running number per business for the life of the process.
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.Coder.Coding.Dtos;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.Coder.Coding;

public class CodeGeneratorAppService : ICodeGeneratorAppService, ISingletonDependency
{
    private readonly ConcurrentDictionary<string, int> _counters = new();

    public Task<string> GetNextCodeAsync(GetCodeRequestDto input)
    {
        Check.NotNull(input, nameof(input));
        Check.NotNullOrWhiteSpace(input.BusinessName, nameof(input.BusinessName));

        var prefix = string.Concat((input.Parameters ?? new()).Select(x => x?.Value ?? string.Empty));
        var number = _counters.AddOrUpdate(input.BusinessName, 1, (_, last) => last + 1);
        return Task.FromResult(prefix + number.ToString("D4"));
    }
}
