// Stand-in for nopCommerce 4.60 (Nop.Services): logger contract (members the plug-in and the stand-in call).
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Logging;

namespace Nop.Services.Logging
{
    /// <summary>
    /// Logger: records kept in the Log table
    /// </summary>
    public partial interface ILogger
    {
        /// <summary>Inserts a log item</summary>
        Task<Log> InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null);

        /// <summary>Logs an information</summary>
        Task InformationAsync(string message, Exception exception = null, Customer customer = null);

        /// <summary>Logs a warning</summary>
        Task WarningAsync(string message, Exception exception = null, Customer customer = null);

        /// <summary>Logs an error</summary>
        Task ErrorAsync(string message, Exception exception = null, Customer customer = null);
    }
}
