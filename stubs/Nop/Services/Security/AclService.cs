// Stand-in for nopCommerce 4.60 (Nop.Services): ACL service over the in-memory repository.
using Nop.Core;
using Nop.Core.Domain.Security;
using Nop.Data;

namespace Nop.Services.Security
{
    /// <summary>
    /// ACL service
    /// </summary>
    public partial class AclService : IAclService
    {
        #region Fields

        private readonly IRepository<AclRecord> _aclRecordRepository;

        #endregion

        #region Ctor

        public AclService(IRepository<AclRecord> aclRecordRepository)
        {
            _aclRecordRepository = aclRecordRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<AclRecord>> GetAclRecordsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported
        {
            ArgumentNullException.ThrowIfNull(entity);

            var entityName = entity.GetType().Name;

            return _aclRecordRepository.Table.Where(ur => ur.EntityId == entity.Id && ur.EntityName == entityName).ToList();
        }

        public virtual async Task InsertAclRecordAsync<TEntity>(TEntity entity, int customerRoleId) where TEntity : BaseEntity, IAclSupported
        {
            ArgumentNullException.ThrowIfNull(entity);

            if (customerRoleId == 0)
                throw new ArgumentOutOfRangeException(nameof(customerRoleId));

            await _aclRecordRepository.InsertAsync(new AclRecord { EntityId = entity.Id, EntityName = entity.GetType().Name, CustomerRoleId = customerRoleId });
        }

        public virtual async Task DeleteAclRecordAsync(AclRecord aclRecord)
        {
            await _aclRecordRepository.DeleteAsync(aclRecord);
        }

        #endregion
    }
}
