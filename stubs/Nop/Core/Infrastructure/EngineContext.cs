// Stand-in for nopCommerce 4.60 (Nop.Core): access point to the engine singleton.
namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Provides access to the singleton instance of the Nop engine
    /// </summary>
    public partial class EngineContext
    {
        #region Fields

        private static IEngine _engine;

        #endregion

        #region Methods

        /// <summary>
        /// Create a static instance of the Nop engine (if there is none yet)
        /// </summary>
        public static IEngine Create()
        {
            Interlocked.CompareExchange(ref _engine, new NopEngine(), null);
            return _engine;
        }

        /// <summary>
        /// Sets the static engine instance to the supplied engine
        /// </summary>
        /// <param name="engine">The engine to use</param>
        public static void Replace(IEngine engine)
        {
            _engine = engine;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton Nop engine used to access Nop services
        /// </summary>
        public static IEngine Current => _engine ?? Create();

        #endregion
    }
}
