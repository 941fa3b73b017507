/*
 * Reads, lists, upserts and deletes to-do tasks through the Entity Framework context, scoping
 * every query to one application id so tasks of other applications are never seen or changed. The
 * listing method builds its query step by step, joining each filter group with AND, and hands the
 * result to a shared paging helper. Saving decides between insert and update by looking the task
 * up first, and each writing method commits its own changes with one SaveChangesAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Configuration;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PersonalizationService.DB;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.TodoTask;

namespace GALREVAN.PersonalizationService.Business.TodoTask
{
    public class TodoTaskService : ITodoTaskService
    {
        private const string CachePrefix = "MyTodoTask-";
        private readonly PersonalizationServiceDbContext _dbContext;
        private readonly ILogger<TodoTaskService> _logger;

        public TodoTaskService(PersonalizationServiceDbContext dbContext, ILogger<TodoTaskService> logger)
        {
            this._dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when no task has both this id and this application id, so a task from
        /// another application counts as missing.
        /// </summary>
        public virtual async Task<TodoTaskEntity> FindAsync(Guid applicationId, Guid id)
        {
            return await _dbContext.TodoTasks.FirstOrDefaultAsync(x =>
                x.ApplicationId == applicationId && x.Id == id);
        }


        /// <summary>
        /// Writes the default page size (20) and page (1) back into the caller's query model before
        /// using them.
        /// </summary>
        public virtual async Task<Pagination<TodoTaskEntity>> GetAllAsync(Guid applicationId, TodoTaskQueryModel queryModel)
        {
            queryModel.PageSize ??= 20;
            queryModel.CurrentPage ??= 1;

            var query = _dbContext.TodoTasks.Where(x => x.ApplicationId == applicationId);

            // Labels are tested as case-insensitive substrings of the serialized LabelsJson text.
            // For example, Labels ["Work", "home"] keeps a task whose JSON contains "work" or
            // "home".
            if (queryModel.Labels != null && queryModel.Labels.Any())
            {
                var labelConditions = PredicateBuilder.New<TodoTaskEntity>();
                foreach (var label in queryModel.Labels)
                {
                    // Each foreach iteration has its own label variable, so every ORed lambda
                    // keeps its own value and not the last one.
                    labelConditions = labelConditions.Or(x => x.LabelsJson.ToLower().Contains(label.ToLower()));
                }

                query = query.Where(labelConditions);
            }

            // Each term matches when it occurs in Name or Description. Terms are ORed with each
            // other, but the whole group is ANDed with the label and other filters.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var textSearchConditions = PredicateBuilder.New<TodoTaskEntity>();
                foreach (var term in queryModel.ListTextSearch)
                {
                    textSearchConditions = textSearchConditions.Or(x =>
                        x.Name.ToLower().Contains(term.ToLower()) || x.Description.ToLower().Contains(term.ToLower()));
                }

                query = query.Where(textSearchConditions);
            }

            if (!string.IsNullOrEmpty(queryModel.FullTextSearch))
            {
                query = query.Where(x =>
                    x.Name.ToLower().Contains(queryModel.FullTextSearch.ToLower()) || x.Description.ToLower().Contains(queryModel.FullTextSearch.ToLower()));
            }

            // An empty OwnerId means no owner filter.
            if (queryModel.OwnerId != Guid.Empty)
            {
                query = query.Where(x => x.OwnerId.Equals(queryModel.OwnerId));
            }

            //If no sort string, apply default sort
            // The default sort is "-LastModifiedOnDate". Any other sort text is handed to
            // GetPagedAsync unchanged, which applies it after the pinned ordering below.
            var sortOrder = string.IsNullOrWhiteSpace(queryModel.Sort) ? "-LastModifiedOnDate" : queryModel.Sort;

            // Pinned tasks (true) sort ahead of unpinned ones; the sort orders each group.
            query = query.OrderByDescending(x => x.IsPinned);

            return await query.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortOrder);
        }

        /// <summary>
        /// Upserts a task. An empty Id gets a new Guid. A missing task is inserted with
        /// ApplicationId and all four audit fields set. An existing one has its editable fields
        /// copied over, while ApplicationId, CreatedOnDate and CreatedByUserId stay as stored.
        /// </summary>
        public virtual async Task<TodoTaskEntity> SaveAsync(Guid applicationId, TodoTaskEntity model, Guid actorId)
        {
            if (model.Id == Guid.Empty) model.Id = Guid.NewGuid();
            var exist = await FindAsync(applicationId, model.Id);
            if (exist is null)
            {
                model.ApplicationId = applicationId;
                model.CreatedOnDate = DateTime.Now;
                model.LastModifiedOnDate = DateTime.Now;
                model.CreatedByUserId = actorId;
                model.LastModifiedByUserId = actorId;
                await _dbContext.TodoTasks.AddAsync(model);
            }
            else
            {
                // Copies onto the tracked entity, not the caller's object, so only the fields
                // listed here change on update.
                exist.OwnerId = model.OwnerId;
                exist.Name = model.Name;
                exist.Description = model.Description;
                exist.DueDate = model.DueDate;
                exist.IsPinned = model.IsPinned;
                exist.IsDone = model.IsDone;
                exist.Order = model.Order;
                exist.LabelsObjs = model.LabelsObjs;
                exist.RelatedObjs = model.RelatedObjs;
                exist.ACLObject = model.ACLObject;
                exist.LastModifiedOnDate = DateTime.Now;
                exist.LastModifiedByUserId = actorId;
                _dbContext.TodoTasks.Update(exist);
            }

            await _dbContext.SaveChangesAsync();
            // Returns the caller's model in both branches. After an update, its audit fields hold
            // what the caller sent, not the stored values.
            return model;
        }

        public virtual async Task<TodoTaskEntity> DeleteAsync(Guid applicationId, Guid id)
        {
            // The application id condition stops one application from deleting another's task,
            // which is reported the same way as a missing one.
            var exist = await _dbContext.TodoTasks.FirstOrDefaultAsync(x =>
                x.ApplicationId == applicationId && x.Id == id);
            if (exist == null)
            {
                throw new ArgumentException(ITodoTaskService.Message_TodoTaskNotFound);
            }

            _dbContext.TodoTasks.Remove(exist);

            await _dbContext.SaveChangesAsync();
            return exist;
        }

        /// <summary>
        /// Ids with no matching task in this application are skipped without error. The result
        /// lists only the ids that were actually removed, e.g. asking for three ids with one
        /// unknown returns two.
        /// </summary>
        public virtual async Task<IEnumerable<Guid>> DeleteManyAsync(Guid applicationId, IEnumerable<Guid> ids)
        {
            var exists = await _dbContext.TodoTasks.Where(x=>x.ApplicationId==applicationId && ids.Contains(x.Id)).ToListAsync();
            if (exists == null)
            {
                throw new ArgumentException(ITodoTaskService.Message_TodoTaskNotFound);
            }

            _dbContext.TodoTasks.RemoveRange(exists);

            await _dbContext.SaveChangesAsync();
            return exists.Select(x=>x.Id);
        }
    }
}
