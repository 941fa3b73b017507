using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PersonalizationService.DB;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.MyFilter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageConsts = GALREVAN.PersonalizationService.Business.MyFilter.IMyFilterService;
using Microsoft.Extensions.Logging;

namespace GALREVAN.PersonalizationService.Business.MyFilter
{
    /// <summary>
    /// MyFilter Service Impl. A filter belongs to the user who created it: codes and defaults are
    /// looked at among that user's filters in the application.
    /// </summary>
    public class MyFilterService : IMyFilterService
    {
        private readonly PersonalizationServiceDbContext _dbContext;
        private readonly ILogger<MyFilterService> _logger;

        public MyFilterService(
            PersonalizationServiceDbContext dbContext,
            ILogger<MyFilterService> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public virtual async Task<Pagination<MyFilterEntity>> GetAllAsync(Guid applicationId, MyFilterQueryModel queryModel)
        {
            // Missing paging values default to 20 per page and page 1, written back into the caller's model.
            queryModel.PageSize ??= 20;
            queryModel.CurrentPage ??= 1;
            var queryable = _dbContext.MyFilters.Where(x => x.ApplicationId == applicationId);

            if (!string.IsNullOrEmpty(queryModel.FullTextSearch))
            {
                var text = queryModel.FullTextSearch.ToLower();
                queryable = queryable.Where(x => x.Name.ToLower().Contains(text) || x.Code.ToLower().Contains(text));
            }

            if (!string.IsNullOrEmpty(queryModel.FilterObject))
            {
                queryable = queryable.Where(x => x.FilterObject == queryModel.FilterObject);
            }

            var sortOrder = string.Empty;
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                queryable = queryable.OrderByDescending(x => x.LastModifiedOnDate);
            }
            else
            {
                sortOrder = queryModel.Sort;
            }

            return await queryable.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortOrder);
        }

        public virtual async Task<MyFilterEntity?> FindAsync(Guid applicationId, Guid id)
        {
            return await _dbContext.MyFilters.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        public virtual async Task<IEnumerable<MyFilterEntity>> FindByFilterObjectAsync(Guid applicationId, string filterObject)
        {
            return await _dbContext.MyFilters.Where(x => x.ApplicationId == applicationId && x.FilterObject == filterObject).ToListAsync();
        }

        public virtual async Task<MyFilterEntity?> FindByCodeAsync(Guid applicationId, string code, Guid actorId)
        {
            return await _dbContext.MyFilters.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.CreatedByUserId == actorId && x.Code == code);
        }

        public virtual async Task<bool> IsCodeAvailable(Guid applicationId, string code, Guid? id, Guid actorId)
        {
            return !await _dbContext.MyFilters.AnyAsync(x => x.ApplicationId == applicationId && x.CreatedByUserId == actorId && x.Code == code && x.Id != id);
        }

        public virtual async Task<MyFilterEntity> SaveAsync(Guid applicationId, MyFilterEntity model, Guid actorId)
        {
            if (!await IsCodeAvailable(applicationId, model.Code, model.Id, actorId))
            {
                throw new ArgumentException(MessageConsts.Message_MyFilterCostExists);
            }

            if (model.Id == Guid.Empty)
            {
                model.Id = Guid.NewGuid();
            }

            var exist = await FindAsync(applicationId, model.Id);
            if (exist == null)
            {
                model.ApplicationId = applicationId;
                model.CreatedOnDate = DateTime.Now;
                model.LastModifiedOnDate = DateTime.Now;
                model.CreatedByUserId = actorId;
                model.LastModifiedByUserId = actorId;
                await _dbContext.MyFilters.AddAsync(model);
            }
            else
            {
                exist.Name = model.Name;
                exist.Code = model.Code;
                exist.FilterObject = model.FilterObject;
                exist.FilterJson = model.FilterJson;
                exist.IsDefault = model.IsDefault;
                exist.LastModifiedOnDate = DateTime.Now;
                exist.LastModifiedByUserId = actorId;
                _dbContext.MyFilters.Update(exist);
            }

            if (model.IsDefault)
            {
                await ClearOtherDefaultsAsync(applicationId, model.FilterObject, model.Id, actorId);
            }
            await _dbContext.SaveChangesAsync();
            return model;
        }

        public virtual async Task<IEnumerable<MyFilterEntity>> SaveAsync(Guid applicationId, IEnumerable<MyFilterEntity> models, Guid actorId)
        {
            var saved = new List<MyFilterEntity>();
            foreach (var model in models)
            {
                saved.Add(await SaveAsync(applicationId, model, actorId));
            }
            return saved;
        }

        public virtual async Task<MyFilterEntity?> UpdateIsDefaultMyFilter(Guid applicationId, string filterObject, Guid id, Guid actorId)
        {
            var exist = await _dbContext.MyFilters.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.FilterObject == filterObject && x.Id == id);
            if (exist == null)
            {
                return null;
            }

            exist.IsDefault = true;
            exist.LastModifiedOnDate = DateTime.Now;
            exist.LastModifiedByUserId = actorId;
            await ClearOtherDefaultsAsync(applicationId, filterObject, id, actorId);
            await _dbContext.SaveChangesAsync();
            return exist;
        }

        public virtual async Task<MyFilterEntity?> DeleteAsync(Guid applicationId, Guid id)
        {
            var exist = await FindAsync(applicationId, id);
            if (exist == null)
            {
                throw new ArgumentException(MessageConsts.Message_MyFilterNotFound);
            }

            _dbContext.MyFilters.Remove(exist);
            await _dbContext.SaveChangesAsync();
            return exist;
        }

        public virtual async Task<IEnumerable<Guid>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids)
        {
            // Ids that are unknown or belong to another application are skipped; only the removed ones are returned.
            var exists = await _dbContext.MyFilters.Where(x => x.ApplicationId == applicationId && ids.Contains(x.Id)).ToListAsync();
            _dbContext.MyFilters.RemoveRange(exists);
            await _dbContext.SaveChangesAsync();
            return exists.Select(x => x.Id);
        }

        /// <summary>
        /// Unmarks the actor's other default filters of the filter object; saved with the caller's changes.
        /// </summary>
        private async Task ClearOtherDefaultsAsync(Guid applicationId, string filterObject, Guid id, Guid actorId)
        {
            var others = await _dbContext.MyFilters
                .Where(x => x.ApplicationId == applicationId && x.CreatedByUserId == actorId && x.FilterObject == filterObject && x.IsDefault && x.Id != id)
                .ToListAsync();
            others.ForEach(x => x.IsDefault = false);
        }
    }
}
