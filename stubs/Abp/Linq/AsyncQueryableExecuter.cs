// Stand-in for the ABP framework's async queryable executer (Volo.Abp.Linq is not served). The repositories
// are LINQ to objects, so the "async" calls run synchronously.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Linq;

public interface IAsyncQueryableExecuter
{
    Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<long> LongCountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

}

public class AsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
{
    /// <summary>
    /// Ignores the cancellation token and always enumerates synchronously, whereas ABP's executer
    /// passes the query to a registered async provider when one can run it.
    /// </summary>
    public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => Task.FromResult(queryable.ToList());

    public Task<long> LongCountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => Task.FromResult(queryable.LongCount());
}

public static class AsyncQueryableExtensions
{
    public static Task<List<T>> ToListAsync<T>(this IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
        Task.FromResult(queryable.ToList());

    public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> queryable, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) =>
        Task.FromResult(queryable.FirstOrDefault(predicate));
}
