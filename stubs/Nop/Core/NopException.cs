// Stand-in for nopCommerce 4.60 (Nop.Core): exception type.
namespace Nop.Core
{
    /// <summary>
    /// Represents errors that occur during application execution
    /// </summary>
    [Serializable]
    public partial class NopException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the Exception class with a specified error message
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public NopException(string message) : base(message)
        {
        }
    }
}
