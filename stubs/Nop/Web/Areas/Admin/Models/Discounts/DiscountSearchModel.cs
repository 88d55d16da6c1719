// Stand-in for nopCommerce 4.60 (Nop.Web): discount search model (placeholder: the namespace is imported, no type is used).
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Discounts
{
    /// <summary>
    /// Represents a discount search model (placeholder)
    /// </summary>
    public partial record DiscountSearchModel : BaseSearchModel
    {
    }
}
