// Stand-in for nopCommerce 4.60 (Nop.Services): ACL service contract (members the plug-in calls).
using Nop.Core;
using Nop.Core.Domain.Security;

namespace Nop.Services.Security
{
    /// <summary>
    /// ACL service: customer role restrictions of entities
    /// </summary>
    public partial interface IAclService
    {
        /// <summary>Gets the ACL records of an entity (a new, mutable list)</summary>
        Task<IList<AclRecord>> GetAclRecordsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported;

        /// <summary>Grants a customer role access to an entity</summary>
        Task InsertAclRecordAsync<TEntity>(TEntity entity, int customerRoleId) where TEntity : BaseEntity, IAclSupported;

        /// <summary>Deletes an ACL record</summary>
        Task DeleteAclRecordAsync(AclRecord aclRecord);
    }
}
