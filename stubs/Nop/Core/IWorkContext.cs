// Stand-in for nopCommerce 4.60 (Nop.Core): work context interface.
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;

namespace Nop.Core
{
    /// <summary>
    /// Represents work context
    /// </summary>
    public partial interface IWorkContext
    {
        /// <summary>Gets the current customer</summary>
        Task<Customer> GetCurrentCustomerAsync();

        /// <summary>Sets the current customer</summary>
        /// <param name="customer">Current customer</param>
        Task SetCurrentCustomerAsync(Customer customer = null);

        /// <summary>Gets current user working language</summary>
        Task<Language> GetWorkingLanguageAsync();
    }
}
