// Stand-in for nopCommerce 4.60 (Nop.Web): event published when the system warnings are prepared.
namespace Nop.Web.Areas.Admin.Models.Common
{
    /// <summary>
    /// Represents an event that occurs when system warnings are created
    /// </summary>
    public partial class SystemWarningCreatedEvent
    {
        #region Ctor

        public SystemWarningCreatedEvent()
        {
            SystemWarnings = new List<SystemWarningModel>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of system warnings (consumers add to it)
        /// </summary>
        public IList<SystemWarningModel> SystemWarnings { get; }

        #endregion
    }
}
