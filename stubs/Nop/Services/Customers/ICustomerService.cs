// Stand-in for nopCommerce 4.60 (Nop.Services): customer service contract (members the plug-in and the stand-in call).
using Nop.Core.Domain.Customers;

namespace Nop.Services.Customers
{
    /// <summary>
    /// Customer service (customer roles)
    /// </summary>
    public partial interface ICustomerService
    {
        /// <summary>Gets the customer roles (active ones unless showHidden), ordered by name</summary>
        Task<IList<CustomerRole>> GetAllCustomerRolesAsync(bool showHidden = false);

        /// <summary>Gets a customer role</summary>
        Task<CustomerRole> GetCustomerRoleByIdAsync(int customerRoleId);

        /// <summary>Gets a customer role by its system name</summary>
        Task<CustomerRole> GetCustomerRoleBySystemNameAsync(string systemName);

        /// <summary>Gets the roles of a customer (active ones unless showHidden)</summary>
        Task<IList<CustomerRole>> GetCustomerRolesAsync(Customer customer, bool showHidden = false);

        /// <summary>Inserts a customer role</summary>
        Task InsertCustomerRoleAsync(CustomerRole customerRole);
    }
}
