// Stand-in for nopCommerce 4.60 (Nop.Services): permission service contract (members the plug-in and the host call).
using Nop.Core.Domain.Security;

namespace Nop.Services.Security
{
    /// <summary>
    /// Permission service
    /// </summary>
    public partial interface IPermissionService
    {
        /// <summary>Authorizes the current customer: one of its active roles is mapped to the permission (by system name)</summary>
        Task<bool> AuthorizeAsync(PermissionRecord permission);

        /// <summary>Authorizes the current customer for the permission system name</summary>
        Task<bool> AuthorizeAsync(string permissionSystemName);

        /// <summary>
        /// Installs the provider's permissions that are not installed yet, maps them to the customer roles of the
        /// provider's default permissions (creating a missing role) and saves their localized names
        /// </summary>
        Task InstallPermissionsAsync(IPermissionProvider permissionProvider);

        /// <summary>Deletes the provider's permissions, their role mappings and their localized names</summary>
        Task UninstallPermissionsAsync(IPermissionProvider permissionProvider);
    }
}
