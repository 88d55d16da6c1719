// Stand-in for nopCommerce 4.60 (Nop.Data): the registered data provider; the data lives in memory repositories.
using LinqToDB.Data;

namespace Nop.Data.DataProviders
{
    /// <summary>
    /// Represents the in-memory data provider (it is not MS SQL, so callers take their non-SQL path)
    /// </summary>
    public partial class NopDataProvider : INopDataProvider
    {
        /// <summary>
        /// Raw SQL cannot run over in-memory data
        /// </summary>
        public virtual Task<IList<T>> QueryAsync<T>(string sql, params DataParameter[] parameters)
        {
            throw new NotSupportedException("Raw SQL queries are not supported by the in-memory data provider");
        }
    }
}
