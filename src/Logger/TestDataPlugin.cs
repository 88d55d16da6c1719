namespace MelveVo.Plugin.Feed.ImportManager.Logger
{
    /// <summary>
    /// Represents the licence check of the plug-in.
    /// The licence is the serial number kept in ImportManagerSettings.SerialNumber; only the vendor's licence server
    /// can validate it (and knows the trial start date). No licence server is available to this build, so no serial
    /// number validates and nothing here can make the plug-in registered.
    /// </summary>
    public class TestDataPlugin
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the trial period is over; no trial date is known without the licence server
        /// </summary>
        public bool IsExpired => false;

        /// <summary>
        /// Gets a value indicating whether the serial number was validated by the licence server; it cannot be here
        /// </summary>
        public bool IsRegisted => false;

        #endregion
    }
}
