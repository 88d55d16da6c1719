/*
 * Deletes from the database the stored permission record for each permission a provider declares,
 * then deletes that record's localized name. The repository and localization service are resolved
 * from the engine container rather than injected.
 */
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Localization;
using Nop.Services.Security;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Extensions
{
    /// <summary>
    /// Extensions methodss for PermissionService
    /// </summary>
    public static class PermissionServiceExtensions
    {
        /// <summary>
        /// Uninstall permissions for permission provider
        /// </summary>
        /// <param name="permissionService"></param>
        /// <param name="permissionProvider"></param>
        /// <returns></returns>
        public static async Task UninstallPermissionsAsync(this IPermissionService permissionService, IPermissionProvider permissionProvider)
        {
            // If the provider declares no permissions, the loop never runs and nothing is deleted.
            var permissions = permissionProvider.GetPermissions();
            foreach (var permission in permissions)
            {
                // Resolved again on every iteration, once per declared permission.
                var permissionRepository = EngineContext.Current.Resolve<IRepository<Nop.Core.Domain.Security.PermissionRecord>>();
                // Ordering by Id makes the pick deterministic when several records share a system
                // name. Only the lowest-Id record is deleted and any duplicates remain.
                var permissionRecord = permissionRepository.Table
                    .Where(permissionRecord => permissionRecord.SystemName == permission.SystemName)
                    .OrderBy(permissionRecord => permissionRecord.Id).FirstOrDefault();
                // A declared permission with no stored record is skipped without error.
                if (permissionRecord != null)
                {
                    await permissionRepository.DeleteAsync(permissionRecord);
                    // This runs after the record row is deleted, so if it throws, the permission
                    // is gone but its localized name remains.
                    await EngineContext.Current.Resolve<ILocalizationService>().DeleteLocalizedPermissionNameAsync(permissionRecord);
                }
            }
        }
    }
}
