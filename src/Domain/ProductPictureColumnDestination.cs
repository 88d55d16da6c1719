namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the column destinations of a product picture template (mappings store the member name)
    /// </summary>
    public enum ProductPictureColumnDestination
    {
        Picture = 1,
        AltAttribute,
        TitleAttribute,
        DisplayOrder
    }
}
