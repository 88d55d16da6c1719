// Stand-in for nopCommerce 4.60 (Nop.Data): async helpers over IEnumerable, on the in-box System.Linq.AsyncEnumerable.
namespace System.Linq
{
    /// <summary>
    /// Represents async extensions of IEnumerable
    /// </summary>
    public static class AsyncIEnumerableExtensions
    {
        /// <summary>
        /// Projects each element of an enumerable sequence into a new form by applying an asynchronous selector function
        /// </summary>
        public static IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TSource, ValueTask<TResult>> predicate)
        {
            return source.ToAsyncEnumerable().Select((TSource item, CancellationToken _) => predicate(item));
        }
    }
}
