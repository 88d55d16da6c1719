// Stand-in for nopCommerce 4.60 (Nop.Services): schedule task service over the in-memory repository.
using Nop.Core.Domain.ScheduleTasks;
using Nop.Data;

namespace Nop.Services.ScheduleTasks
{
    /// <summary>
    /// Schedule task service
    /// </summary>
    public partial class ScheduleTaskService : IScheduleTaskService
    {
        #region Fields

        private readonly IRepository<ScheduleTask> _taskRepository;

        #endregion

        #region Ctor

        public ScheduleTaskService(IRepository<ScheduleTask> taskRepository)
        {
            _taskRepository = taskRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<ScheduleTask> GetTaskByTypeAsync(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
                return null;

            // Type must match exactly, case included, because == on strings is ordinal over the
            // in-memory table, whereas a database query follows its collation.
            return _taskRepository.Table.Where(st => st.Type == type).OrderByDescending(st => st.Id).FirstOrDefault();
        }

        public virtual async Task<IList<ScheduleTask>> GetAllTasksAsync(bool showHidden = false)
        {
            return await _taskRepository.GetAllAsync(query =>
                query.Where(st => showHidden || st.Enabled).OrderByDescending(st => st.Seconds));
        }

        public virtual async Task InsertTaskAsync(ScheduleTask task)
        {
            ArgumentNullException.ThrowIfNull(task);

            await _taskRepository.InsertAsync(task, false);
        }

        public virtual async Task UpdateTaskAsync(ScheduleTask task)
        {
            await _taskRepository.UpdateAsync(task, false);
        }

        public virtual async Task DeleteTaskAsync(ScheduleTask task)
        {
            await _taskRepository.DeleteAsync(task, false);
        }

        #endregion
    }
}
