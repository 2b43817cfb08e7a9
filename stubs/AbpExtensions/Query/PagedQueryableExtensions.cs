// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here): paging a query into a PagedResultDto.
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.AbpExtensions.Query;

public static class PagedQueryableExtensions
{
    public static Task<PagedResultDto<T>> PageResult<T>(this IQueryable<T> query, int skipCount, int maxResultCount)
    {
        var totalCount = query.LongCount();
        var items = query.Skip(Math.Max(skipCount, 0)).Take(Math.Max(maxResultCount, 0)).ToList();
        return Task.FromResult(new PagedResultDto<T>(totalCount, items));
    }
}
