// Stand-in for the maker's Coder module (code numbering service, not available here): a next-code request.
using System.Collections.Generic;
using Volo.Abp;

namespace Jalrinix.Coder.Coding.Dtos;

/// <summary>获取编码请求</summary>
public class GetCodeRequestDto
{
    /// <summary>业务名称，每个业务单独计数</summary>
    public string BusinessName { get; set; }

    /// <summary>编码参数；参数值依次拼成编码前缀</summary>
    public List<NameValue> Parameters { get; set; } = new();
}
