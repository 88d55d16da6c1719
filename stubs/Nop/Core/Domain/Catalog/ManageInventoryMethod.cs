// Stand-in for nopCommerce 4.60 (Nop.Core): a method of inventory management.
namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a method of inventory management
    /// </summary>
    public enum ManageInventoryMethod
    {
        DontManageStock = 0,
        ManageStock = 1,
        ManageStockByAttributes = 2
    }
}
