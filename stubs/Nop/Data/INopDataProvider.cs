// Stand-in for nopCommerce 4.60 (Nop.Data): data provider interface.
using LinqToDB.Data;

namespace Nop.Data
{
    /// <summary>
    /// Represents a data provider
    /// </summary>
    public partial interface INopDataProvider
    {
        /// <summary>
        /// Execute a raw SQL query and map the rows to the type
        /// </summary>
        Task<IList<T>> QueryAsync<T>(string sql, params DataParameter[] parameters);
    }
}
