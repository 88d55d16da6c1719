namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents what an import does with new and existing entities
    /// </summary>
    public enum ImportAction
    {
        InsertOrUpdate = 0,
        Insert = 1,
        Update = 2
    }
}
