namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the field an imported row is matched by
    /// </summary>
    public enum ProductKey
    {
        Id = 0,
        Sku,
        Gtin,
        ManufacturerPartNumber,
        Name
    }
}
