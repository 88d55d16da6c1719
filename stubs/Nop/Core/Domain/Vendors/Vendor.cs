// Stand-in for nopCommerce 4.60 (Nop.Core): a vendor.
using Nop.Core.Domain.Common;

namespace Nop.Core.Domain.Vendors
{
    /// <summary>
    /// Represents a vendor
    /// </summary>
    public partial class Vendor : BaseEntity, ISoftDeletedEntity
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
    }
}
