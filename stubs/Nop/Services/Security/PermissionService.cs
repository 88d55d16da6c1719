// Stand-in for nopCommerce 4.60 (Nop.Services): permission service over the in-memory permission tables.
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Localization;

namespace Nop.Services.Security
{
    /// <summary>
    /// Permission service
    /// </summary>
    public partial class PermissionService : IPermissionService
    {
        #region Fields

        private readonly ICustomerService _customerService;
        private readonly ILocalizationService _localizationService;
        private readonly IRepository<PermissionRecord> _permissionRecordRepository;
        private readonly IRepository<PermissionRecordCustomerRoleMapping> _permissionRecordCustomerRoleMappingRepository;
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        public PermissionService(ICustomerService customerService,
            ILocalizationService localizationService,
            IRepository<PermissionRecord> permissionRecordRepository,
            IRepository<PermissionRecordCustomerRoleMapping> permissionRecordCustomerRoleMappingRepository,
            IWorkContext workContext)
        {
            _customerService = customerService;
            _localizationService = localizationService;
            _permissionRecordRepository = permissionRecordRepository;
            _permissionRecordCustomerRoleMappingRepository = permissionRecordCustomerRoleMappingRepository;
            _workContext = workContext;
        }

        #endregion

        #region Utilities

        /// <summary>Gets the installed permission of a system name</summary>
        protected virtual PermissionRecord GetPermissionRecordBySystemName(string systemName)
        {
            return _permissionRecordRepository.Table.Where(pr => pr.SystemName == systemName).OrderBy(pr => pr.Id).FirstOrDefault();
        }

        #endregion

        #region Methods

        public virtual async Task<bool> AuthorizeAsync(PermissionRecord permission)
        {
            return permission != null && await AuthorizeAsync(permission.SystemName);
        }

        public virtual async Task<bool> AuthorizeAsync(string permissionSystemName)
        {
            if (string.IsNullOrEmpty(permissionSystemName))
                return false;

            var customer = await _workContext.GetCurrentCustomerAsync();
            if (customer == null)
                return false;

            var roleIds = (await _customerService.GetCustomerRolesAsync(customer)).Select(role => role.Id).ToList();

            // This stub queries the mapping and permission tables on every call, while nopCommerce
            // caches the answer for each role and permission name.
            return (from mapping in _permissionRecordCustomerRoleMappingRepository.Table
                    join pr in _permissionRecordRepository.Table on mapping.PermissionRecordId equals pr.Id
                    where roleIds.Contains(mapping.CustomerRoleId)
                    select pr.SystemName).AsEnumerable()
                .Any(systemName => systemName.Equals(permissionSystemName, StringComparison.InvariantCultureIgnoreCase));
        }

        public virtual async Task InstallPermissionsAsync(IPermissionProvider permissionProvider)
        {
            var defaultPermissions = permissionProvider.GetDefaultPermissions().ToList();

            foreach (var permission in permissionProvider.GetPermissions())
            {
                if (GetPermissionRecordBySystemName(permission.SystemName) != null)
                    continue;

                var permissionRecord = new PermissionRecord { Name = permission.Name, SystemName = permission.SystemName, Category = permission.Category };
                await _permissionRecordRepository.InsertAsync(permissionRecord);

                foreach (var (systemRoleName, permissions) in defaultPermissions)
                {
                    var customerRole = await _customerService.GetCustomerRoleBySystemNameAsync(systemRoleName);
                    if (customerRole == null)
                    {
                        customerRole = new CustomerRole { Name = systemRoleName, Active = true, SystemName = systemRoleName };
                        await _customerService.InsertCustomerRoleAsync(customerRole);
                    }

                    if (!permissions.Any(p => p.SystemName == permissionRecord.SystemName))
                        continue;

                    await _permissionRecordCustomerRoleMappingRepository.InsertAsync(new PermissionRecordCustomerRoleMapping
                    {
                        PermissionRecordId = permissionRecord.Id,
                        CustomerRoleId = customerRole.Id
                    });
                }

                await _localizationService.SaveLocalizedPermissionNameAsync(permissionRecord);
            }
        }

        public virtual async Task UninstallPermissionsAsync(IPermissionProvider permissionProvider)
        {
            foreach (var permission in permissionProvider.GetPermissions())
            {
                var permissionRecord = GetPermissionRecordBySystemName(permission.SystemName);
                if (permissionRecord == null)
                    continue;

                //the database deletes the role mappings with their permission (cascade)
                await _permissionRecordCustomerRoleMappingRepository.DeleteAsync(_permissionRecordCustomerRoleMappingRepository.Table
                    .Where(mapping => mapping.PermissionRecordId == permissionRecord.Id).ToList());
                await _permissionRecordRepository.DeleteAsync(permissionRecord);
                await _localizationService.DeleteLocalizedPermissionNameAsync(permissionRecord);
            }
        }

        #endregion
    }
}
