// Stand-in for nopCommerce 4.60 (Nop.Core): a store.
using Nop.Core.Domain.Common;

namespace Nop.Core.Domain.Stores
{
    /// <summary>
    /// Represents a store
    /// </summary>
    public partial class Store : BaseEntity, ISoftDeletedEntity
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public bool SslEnabled { get; set; }
        public int DisplayOrder { get; set; }
        public bool Deleted { get; set; }
    }
}
