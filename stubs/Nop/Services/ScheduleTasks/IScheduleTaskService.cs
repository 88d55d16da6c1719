// Stand-in for nopCommerce 4.60 (Nop.Services): schedule task service contract (members the plug-in and the host call).
using Nop.Core.Domain.ScheduleTasks;

namespace Nop.Services.ScheduleTasks
{
    /// <summary>
    /// Schedule task service
    /// </summary>
    public partial interface IScheduleTaskService
    {
        /// <summary>Gets the task of a type name (the latest one), or null</summary>
        Task<ScheduleTask> GetTaskByTypeAsync(string type);

        /// <summary>Gets the tasks (enabled ones unless showHidden), ordered by seconds (longest period first)</summary>
        Task<IList<ScheduleTask>> GetAllTasksAsync(bool showHidden = false);

        /// <summary>Inserts a task</summary>
        Task InsertTaskAsync(ScheduleTask task);

        /// <summary>Updates the task</summary>
        Task UpdateTaskAsync(ScheduleTask task);

        /// <summary>Deletes a task</summary>
        Task DeleteTaskAsync(ScheduleTask task);
    }
}
