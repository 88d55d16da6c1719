// Stand-in placeholder: nopCommerce 4.60 has no namespace Nop.Web.Areas.Admin.Services, but the plug-in imports it (no type is used).
namespace Nop.Web.Areas.Admin.Services
{
    /// <summary>
    /// Placeholder giving the imported namespace a type
    /// </summary>
    public static class AdminServicesPlaceholder
    {
    }
}
