// Stand-in for nopCommerce 4.60 (Nop.Core): a customer-customer role mapping.
namespace Nop.Core.Domain.Customers
{
    /// <summary>
    /// Represents a customer-customer role mapping
    /// </summary>
    public partial class CustomerCustomerRoleMapping : BaseEntity
    {
        public int CustomerId { get; set; }
        public int CustomerRoleId { get; set; }
    }
}
