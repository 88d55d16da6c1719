// Stand-in for nopCommerce 4.60 (Nop.Services): permission provider contract.
using Nop.Core.Domain.Security;

namespace Nop.Services.Security
{
    /// <summary>
    /// Permission provider
    /// </summary>
    public partial interface IPermissionProvider
    {
        /// <summary>Gets the permissions</summary>
        IEnumerable<PermissionRecord> GetPermissions();

        /// <summary>Gets the default permissions of customer roles (role system name -> permissions)</summary>
        HashSet<(string systemRoleName, PermissionRecord[] permissions)> GetDefaultPermissions();
    }
}
