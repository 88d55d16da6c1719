namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the text encoding of an import file
    /// </summary>
    public enum EncodingAdjustment
    {
        UTF8 = 0,
        Windows1251 = 1,
        ASCII = 2,
        Unicode = 3
    }
}
