// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): paged model marker.
namespace Nop.Web.Framework.Models
{
    /// <summary>
    /// Represents a paged model
    /// </summary>
    public partial interface IPagedModel<T> where T : BaseNopModel
    {
    }
}
