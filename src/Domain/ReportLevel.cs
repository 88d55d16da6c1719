namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the level of an import report (0 means "All" in the filters)
    /// </summary>
    public enum ReportLevel
    {
        Success = 1,
        Error = 2
    }
}
