// Stand-in for nopCommerce 4.60 (Nop.Core): a permission record-customer role mapping.
namespace Nop.Core.Domain.Security
{
    /// <summary>
    /// Represents a permission record-customer role mapping
    /// </summary>
    public partial class PermissionRecordCustomerRoleMapping : BaseEntity
    {
        public int PermissionRecordId { get; set; }
        public int CustomerRoleId { get; set; }
    }
}
