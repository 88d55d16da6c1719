// Stand-in for nopCommerce 4.60 (Nop.Data): async helpers over IQueryable, run as LINQ to Objects in memory.
using System.Linq.Expressions;

namespace System.Linq
{
    /// <summary>
    /// Represents async extensions of IQueryable
    /// </summary>
    public static class AsyncIQueryableExtensions
    {
        /// <summary>Returns the first element of a sequence that satisfies a condition, or a default value</summary>
        public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate = null)
        {
            return Task.FromResult(predicate == null ? source.FirstOrDefault() : source.FirstOrDefault(predicate));
        }

        /// <summary>Creates a List from an IQueryable</summary>
        public static Task<List<TSource>> ToListAsync<TSource>(this IQueryable<TSource> source)
        {
            return Task.FromResult(source.ToList());
        }
    }
}
