// Stand-in for the ABP framework's PageBy(IPagedResultRequest) queryable extension (Volo.Abp.Ddd.Application.Contracts is not served).
using Volo.Abp.Application.Dtos;

namespace System.Linq;

public static class PagedResultRequestQueryableExtensions
{
    public static IQueryable<T> PageBy<T>(this IQueryable<T> query, IPagedResultRequest pagedResultRequest) =>
        query.PageBy(pagedResultRequest.SkipCount, pagedResultRequest.MaxResultCount);
}
