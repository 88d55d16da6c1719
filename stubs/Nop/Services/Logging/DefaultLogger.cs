// Stand-in for nopCommerce 4.60 (Nop.Services): default logger writing to the in-memory Log table.
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Logging;
using Nop.Data;

namespace Nop.Services.Logging
{
    /// <summary>
    /// Default logger
    /// </summary>
    public partial class DefaultLogger : ILogger
    {
        #region Fields

        private readonly IRepository<Log> _logRepository;

        #endregion

        #region Ctor

        public DefaultLogger(IRepository<Log> logRepository)
        {
            _logRepository = logRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<Log> InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null)
        {
            // Unlike nopCommerce, which also fills the log's IP address, page URL and referrer URL
            // through the web helper, this stub leaves those fields unset.
            var log = new Log
            {
                LogLevel = logLevel,
                ShortMessage = shortMessage,
                FullMessage = fullMessage,
                CustomerId = customer?.Id,
                CreatedOnUtc = DateTime.UtcNow
            };

            await _logRepository.InsertAsync(log, false);

            return log;
        }

        public virtual async Task InformationAsync(string message, Exception exception = null, Customer customer = null)
        {
            await InsertLogAsync(LogLevel.Information, message, exception?.ToString() ?? string.Empty, customer);
        }

        public virtual async Task WarningAsync(string message, Exception exception = null, Customer customer = null)
        {
            await InsertLogAsync(LogLevel.Warning, message, exception?.ToString() ?? string.Empty, customer);
        }

        public virtual async Task ErrorAsync(string message, Exception exception = null, Customer customer = null)
        {
            await InsertLogAsync(LogLevel.Error, message, exception?.ToString() ?? string.Empty, customer);
        }

        #endregion
    }
}
