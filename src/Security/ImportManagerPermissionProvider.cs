/*
 * Declares one permission record for the plugin's admin area and, through GetDefaultPermissions,
 * grants it by default to the administrators customer role, so the platform's permission service
 * can install it and check it.
 */
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Security;
using Nop.Services.Security;
using System.Collections.Generic;
using static MelveVo.Plugin.Feed.ImportManager.Logger.PluginLog;

namespace MelveVo.Plugin.Feed.ImportManager.Security
{
    public class ImportManagerPermissionProvider : IPermissionProvider
    {
        /// <summary>
        /// SystemName resolves through the static import of PluginLog, so the permission's system
        /// name is whatever that class defines; any access check must use this same record.
        /// </summary>
        public static readonly PermissionRecord AccessImportManager = new()
        {
            Name = "Plugin. Admin area. Import Manager.",
            SystemName = SystemName,
            Category = "Plugin"
        };

        //array of permissions
        public virtual IEnumerable<PermissionRecord> GetPermissions() => new[] { AccessImportManager };

        /// <returns>Permissions and default customer role mappings</returns>
        public virtual HashSet<(string systemRoleName, PermissionRecord[] permissions)> GetDefaultPermissions() => new()
        {
            (NopCustomerDefaults.AdministratorsRoleName, new[] { AccessImportManager })
        };
    }
}
