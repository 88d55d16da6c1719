namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the decimal delimiter of the numbers in an import file
    /// </summary>
    public enum DecimalDelimiter
    {
        Dot = 0,
        Comma = 1
    }
}
