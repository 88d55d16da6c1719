using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import template response list model
    /// </summary>
    public record ImportTemplateListModel : BasePagedListModel<ImportTemplateModel>
    {
    }
}
