// Stand-in for the maker's Coder module (code numbering service, not available here): the generator as this module calls it.
using System.Threading.Tasks;
using Jalrinix.Coder.Coding.Dtos;

namespace Jalrinix.Coder.Coding;

/// <summary>编码生成服务</summary>
public interface ICodeGeneratorAppService
{
    Task<string> GetNextCodeAsync(GetCodeRequestDto input);
}
