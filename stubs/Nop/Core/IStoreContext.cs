// Stand-in for nopCommerce 4.60 (Nop.Core): store context interface.
using Nop.Core.Domain.Stores;

namespace Nop.Core
{
    /// <summary>
    /// Store context
    /// </summary>
    public partial interface IStoreContext
    {
        /// <summary>Gets the current store</summary>
        Task<Store> GetCurrentStoreAsync();
    }
}
