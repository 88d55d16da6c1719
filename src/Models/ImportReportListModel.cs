using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import report response list model
    /// </summary>
    public record ImportReportListModel : BasePagedListModel<ImportReportModel>
    {
    }
}
