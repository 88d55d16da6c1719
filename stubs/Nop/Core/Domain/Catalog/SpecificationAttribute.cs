// Stand-in for nopCommerce 4.60 (Nop.Core): a specification attribute.
using Nop.Core.Domain.Localization;

namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a specification attribute
    /// </summary>
    public partial class SpecificationAttribute : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }
}
