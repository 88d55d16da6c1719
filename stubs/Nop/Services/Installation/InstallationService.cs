// Stand-in for nopCommerce 4.60 (Nop.Services): installation of the required data into the in-memory repositories.
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Installation
{
    /// <summary>
    /// Installation service
    /// </summary>
    public partial class InstallationService : IInstallationService
    {
        #region Fields

        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<CustomerCustomerRoleMapping> _customerCustomerRoleMappingRepository;
        private readonly IRepository<CustomerRole> _customerRoleRepository;
        private readonly IRepository<Language> _languageRepository;
        private readonly IRepository<LocaleStringResource> _localeStringResourceRepository;
        private readonly IRepository<Store> _storeRepository;

        #endregion

        #region Ctor

        public InstallationService(IRepository<Customer> customerRepository,
            IRepository<CustomerCustomerRoleMapping> customerCustomerRoleMappingRepository,
            IRepository<CustomerRole> customerRoleRepository,
            IRepository<Language> languageRepository,
            IRepository<LocaleStringResource> localeStringResourceRepository,
            IRepository<Store> storeRepository)
        {
            _customerRepository = customerRepository;
            _customerCustomerRoleMappingRepository = customerCustomerRoleMappingRepository;
            _customerRoleRepository = customerRoleRepository;
            _languageRepository = languageRepository;
            _localeStringResourceRepository = localeStringResourceRepository;
            _storeRepository = storeRepository;
        }

        #endregion

        #region Methods

        public virtual async Task InstallRequiredDataAsync(string storeUrl)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(storeUrl);

            if (!storeUrl.EndsWith('/'))
                storeUrl += "/";

            await _storeRepository.InsertAsync(new Store
            {
                Name = "Your store name",
                Url = storeUrl,
                SslEnabled = storeUrl.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase),
                DisplayOrder = 1
            });

            var english = new Language { Name = "English", LanguageCulture = "en-US", Published = true, DisplayOrder = 1 };
            await _languageRepository.InsertAsync(english);

            //the few of nopCommerce's own English resources that the plug-in reads
            await _localeStringResourceRepository.InsertAsync(new Dictionary<string, string>
            {
                ["Admin.AccessDenied.Description"] = "You do not have permission to perform the selected operation.",
                ["Admin.Catalog.Products.Fields.Warehouse.None"] = "None",
                ["Admin.Catalog.Products.RelatedProducts.Fields.DisplayOrder"] = "Display order",
                ["Admin.Common.All"] = "All",
                ["Admin.Plugins.Saved"] = "The plugin has been saved.",
                ["Admin.System.Log.Cleared"] = "The log has been cleared."
            }.Select(resource => new LocaleStringResource { LanguageId = english.Id, ResourceName = resource.Key, ResourceValue = resource.Value }).ToList());

            // nopCommerce also installs the Forum Moderators, Guests and Vendors roles, while this
            // stub adds only these two.
            var administrators = new CustomerRole
            {
                Name = "Administrators",
                SystemName = NopCustomerDefaults.AdministratorsRoleName,
                Active = true,
                IsSystemRole = true
            };
            var registered = new CustomerRole
            {
                Name = "Registered",
                SystemName = NopCustomerDefaults.RegisteredRoleName,
                Active = true,
                IsSystemRole = true
            };
            await _customerRoleRepository.InsertAsync(new List<CustomerRole> { administrators, registered });

            // Unlike nopCommerce, which takes the admin email and password as input, this stub
            // always uses this fixed address and stores no password for the customer.
            var admin = new Customer
            {
                CustomerGuid = Guid.NewGuid(),
                Email = "admin@yourStore.com",
                Username = "admin@yourStore.com",
                Active = true,
                CreatedOnUtc = DateTime.UtcNow
            };
            await _customerRepository.InsertAsync(admin);

            await _customerCustomerRoleMappingRepository.InsertAsync(new List<CustomerCustomerRoleMapping>
            {
                new() { CustomerId = admin.Id, CustomerRoleId = administrators.Id },
                new() { CustomerId = admin.Id, CustomerRoleId = registered.Id }
            });
        }

        #endregion
    }
}
