namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents where the import files come from
    /// </summary>
    public enum FileSource
    {
        UploadFile = 0,
        UploadZipFile = 1,
        Folder = 2,
        URL = 3,
        FTP = 4
    }
}
