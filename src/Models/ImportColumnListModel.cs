using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import column response list model
    /// </summary>
    public record ImportColumnListModel : BasePagedListModel<ImportColumnModel>
    {
    }
}
