using GALREVAN.Framework.Common;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.TodoTask;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageConsts = GALREVAN.PersonalizationService.Business.TodoTask.ITodoTaskService;
namespace GALREVAN.PersonalizationService.Business.TodoTask
{
    /// <summary>
    /// Contract for personal to-do tasks, where every call is scoped by applicationId.
    /// Message_TodoTaskNotFound is the message key used when a task cannot be found. Saving inserts
    /// or updates by Id, and many-delete returns the Ids it removed.
    /// </summary>
    public interface ITodoTaskService
    {
        const string Message_TodoTaskNotFound = "TodoTaskNotFound";

        /// <summary>
        /// Select an item from DB by Id
        /// </summary>
        /// <param name="id">the key of item</param>
        /// <returns></returns>
        Task<TodoTaskEntity> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Get all data from DB by search query model
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        Task<Pagination<TodoTaskEntity>> GetAllAsync(Guid applicationId, TodoTaskQueryModel queryModel);

        /// <summary>
        /// Save an item to DB. If Id is not null, make an update, ADD otherwise
        /// </summary>
        /// <param name="todoTaskEntity"></param>
        /// <param name="actorId"></param>
        /// <returns></returns>
        Task<TodoTaskEntity> SaveAsync(Guid applicationId, TodoTaskEntity todoTaskEntity, Guid actorId);

        /// <summary>
        /// Delete an item by Id
        /// </summary>
        /// <param name="id"></param>
        Task<TodoTaskEntity?> DeleteAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Delete many item by Ids
        /// </summary>
        /// <param name="ids"></param>
        Task<IEnumerable<Guid>> DeleteManyAsync(Guid applicationId, IEnumerable<Guid> ids);
    }
}
