namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the type of an import file (0 means "All" in the filters)
    /// </summary>
    public enum ImportFileType
    {
        CSV = 1,
        TXT = 2,
        XLSX = 3,
        XML = 4
    }
}
