using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents report response list model (the reports of all import templates)
    /// </summary>
    public record ReportListModel : BasePagedListModel<ImportReportModel>
    {
    }
}
