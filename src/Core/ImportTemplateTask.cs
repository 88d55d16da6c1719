namespace MelveVo.Plugin.Feed.ImportManager.Core;

/// <summary>
/// Represents a schedule task to import the template
/// </summary>
public class ImportTemplateTask
{
    //flag indicating whether the task is already running
    public bool IsRunning;
    /// <summary>
    /// Null until assigned; this class never sets either time.
    /// </summary>
    public DateTime? StartTimeUtc;
    public DateTime? EndTimeUtc;
}
