// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): base record of the models.
namespace Nop.Web.Framework.Models
{
    /// <summary>
    /// Represents base nopCommerce model
    /// </summary>
    public partial record BaseNopModel
    {
        #region Ctor

        public BaseNopModel()
        {
            CustomProperties = new Dictionary<string, string>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets property to store any custom values for models
        /// </summary>
        public Dictionary<string, string> CustomProperties { get; set; }

        #endregion
    }
}
