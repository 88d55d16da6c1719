// Stand-in for nopCommerce 4.60 (Nop.Services): customer service over the in-memory repositories.
using Nop.Core.Domain.Customers;
using Nop.Data;

namespace Nop.Services.Customers
{
    /// <summary>
    /// Customer service
    /// </summary>
    public partial class CustomerService : ICustomerService
    {
        #region Fields

        private readonly IRepository<CustomerCustomerRoleMapping> _customerCustomerRoleMappingRepository;
        private readonly IRepository<CustomerRole> _customerRoleRepository;

        #endregion

        #region Ctor

        public CustomerService(IRepository<CustomerCustomerRoleMapping> customerCustomerRoleMappingRepository,
            IRepository<CustomerRole> customerRoleRepository)
        {
            _customerCustomerRoleMappingRepository = customerCustomerRoleMappingRepository;
            _customerRoleRepository = customerRoleRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call queries the repository directly, while nopCommerce serves the role list from
        /// its static cache.
        /// </summary>
        public virtual async Task<IList<CustomerRole>> GetAllCustomerRolesAsync(bool showHidden = false)
        {
            return await _customerRoleRepository.GetAllAsync(query =>
                query.Where(cr => showHidden || cr.Active).OrderBy(cr => cr.Name));
        }

        public virtual async Task<CustomerRole> GetCustomerRoleByIdAsync(int customerRoleId)
        {
            return await _customerRoleRepository.GetByIdAsync(customerRoleId);
        }

        public virtual async Task<CustomerRole> GetCustomerRoleBySystemNameAsync(string systemName)
        {
            if (string.IsNullOrWhiteSpace(systemName))
                return null;

            return _customerRoleRepository.Table.Where(cr => cr.SystemName == systemName).OrderBy(cr => cr.Id).FirstOrDefault();
        }

        public virtual async Task<IList<CustomerRole>> GetCustomerRolesAsync(Customer customer, bool showHidden = false)
        {
            ArgumentNullException.ThrowIfNull(customer);

            return (from cr in _customerRoleRepository.Table
                    join crm in _customerCustomerRoleMappingRepository.Table on cr.Id equals crm.CustomerRoleId
                    where crm.CustomerId == customer.Id && (showHidden || cr.Active)
                    select cr).ToList();
        }

        public virtual async Task InsertCustomerRoleAsync(CustomerRole customerRole)
        {
            await _customerRoleRepository.InsertAsync(customerRole);
        }

        #endregion
    }
}
