// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): work context (current customer and working language).
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Web.Framework
{
    /// <summary>
    /// Work context (registered scoped): the current customer is the one set, else the first active non-deleted
    /// customer; the working language is the first published language by display order
    /// </summary>
    public partial class WebWorkContext : IWorkContext
    {
        #region Fields

        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<Language> _languageRepository;

        private Customer _cachedCustomer;
        private Language _cachedLanguage;

        #endregion

        #region Ctor

        public WebWorkContext(IRepository<Customer> customerRepository, IRepository<Language> languageRepository)
        {
            _customerRepository = customerRepository;
            _languageRepository = languageRepository;
        }

        #endregion

        #region Methods

        /// <summary>Gets the current customer</summary>
        public virtual async Task<Customer> GetCurrentCustomerAsync()
        {
            return _cachedCustomer ??= (await _customerRepository.GetAllAsync(query => query.Where(c => c.Active).OrderBy(c => c.Id), includeDeleted: false))
                .FirstOrDefault();
        }

        /// <summary>Sets the current customer (null: back to the default one)</summary>
        public virtual Task SetCurrentCustomerAsync(Customer customer = null)
        {
            _cachedCustomer = customer;

            return Task.CompletedTask;
        }

        /// <summary>Gets the working language</summary>
        public virtual async Task<Language> GetWorkingLanguageAsync()
        {
            return _cachedLanguage ??= (await _languageRepository.GetAllAsync(query => query.Where(l => l.Published).OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id)))
                .FirstOrDefault();
        }

        #endregion
    }
}
