// Stand-in for nopCommerce 4.60 (Nop.Data): MS SQL data provider type (callers only test for it; never registered).
using LinqToDB.Data;

namespace Nop.Data.DataProviders
{
    /// <summary>
    /// Represents the MS SQL Server data provider
    /// </summary>
    public partial class MsSqlNopDataProvider : INopDataProvider
    {
        /// <summary>
        /// There is no SQL Server behind the stand-in
        /// </summary>
        public virtual Task<IList<T>> QueryAsync<T>(string sql, params DataParameter[] parameters)
        {
            throw new NotSupportedException("The stand-in has no SQL Server connection");
        }
    }
}
