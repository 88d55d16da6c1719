using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Feed.ImportManager.Logger
{
    /// <summary>
    /// Writes the plug-in's debug messages to its own log file (~/Plugins/MelveVo.ImportManager/Log/debug.log)
    /// </summary>
    public class ZENDATRALogger
    {
        #region Fields

        private const string LOG_FOLDER = "~/Plugins/MelveVo.ImportManager/Log";
        private const string LOG_FILE = "debug.log";

        //one writer at a time for all instances (the import runs in the background)
        private static readonly SemaphoreSlim _locker = new(1, 1);

        private readonly bool _showDebugInfo;

        #endregion

        #region Ctor

        /// <param name="showDebugInfo">Whether messages are written at all</param>
        public ZENDATRALogger(bool showDebugInfo)
        {
            _showDebugInfo = showDebugInfo;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends a timestamped line to the debug log when the debug output is on
        /// </summary>
        /// <param name="message">Message</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async Task LogMessageAsync(string message)
        {
            if (!_showDebugInfo)
                return;

            await _locker.WaitAsync();
            try
            {
                var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
                var folder = fileProvider.MapPath(LOG_FOLDER);
                if (!fileProvider.DirectoryExists(folder))
                    fileProvider.CreateDirectory(folder);

                await File.AppendAllTextAsync(fileProvider.Combine(folder, LOG_FILE),
                    $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
            catch (IOException)
            {
                //debug output must never break an import
            }
            catch (UnauthorizedAccessException)
            {
                //same as above
            }
            finally
            {
                _locker.Release();
            }
        }

        #endregion
    }
}
