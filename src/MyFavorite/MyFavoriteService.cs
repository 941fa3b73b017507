/*
 * Reads and writes favorite entries through the injected EF Core context, always scoping each
 * query by application id. GetAllAsync builds one queryable by adding filters one after another,
 * then passes it to GetPagedAsync with page, size and sort. SaveAsync inserts or updates by id: it
 * first calls FindAsync, and the entity that lookup loads is the one the update branch changes.
 * Every write method commits with its own SaveChangesAsync call.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Extensions;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PersonalizationService.DB;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.MyFavorite;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using MessageConsts = GALREVAN.PersonalizationService.Business.MyFavorite.IMyFavoriteService;
using Microsoft.Extensions.Logging;

namespace GALREVAN.PersonalizationService.Business.MyFavorite
{
    /// <summary>
    /// MyFavorite Service Impl
    /// </summary>
    public class MyFavoriteService : IMyFavoriteService
    {
        private const string CachePrefix = "MyFavorite-";
        /// <summary>
        /// The only shared state. Every read and write in this class goes through this context.
        /// </summary>
        private readonly PersonalizationServiceDbContext _dbContext;
        private readonly ILogger<MyFavoriteService> _logger;

        public MyFavoriteService(
            PersonalizationServiceDbContext dbContext,
            ILogger<MyFavoriteService> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// Get all data from DB by search query model
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public virtual async Task<Pagination<MyFavoriteEntity>> GetAllAsync(Guid applicationId, MyFavoriteQueryModel queryModel)
        {
            // Missing paging values are written back into the caller's model (null PageSize
            // becomes 20, null CurrentPage becomes 1), so the .Value reads passed to GetPagedAsync
            // below cannot fail.
            queryModel.PageSize = queryModel.PageSize.HasValue ? queryModel.PageSize.Value : 20;
            queryModel.CurrentPage = queryModel.CurrentPage.HasValue ? queryModel.CurrentPage.Value : 1;
            // The application scope is applied first, and every later Where is ANDed onto it.
            var queryable = _dbContext.MyFavorites.Where(x => x.ApplicationId == applicationId);

            #region Apply filter
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Seeding with False and OR-ing one clause per term gives "matches any term", so
                // ["a","b"] becomes false OR match(a) OR match(b); this branch only runs for a
                // non-empty list, so the seed never excludes every row.
                var predicateBuilder = PredicateBuilder.False<MyFavoriteEntity>();
                foreach (var item in queryModel.ListTextSearch)
                {
                    // Each loop pass captures its own item, so every clause keeps its own term.
                    // Only the term is lowercased, not the column, so whether case is ignored
                    // depends on how the provider translates Contains.
                    predicateBuilder = predicateBuilder.Or(x => x.Name.Contains(item.ToLower()) ||
                    x.Description.Contains(item.ToLower()) ||
                            x.LinkUrl.Contains(item.ToLower()) ||
                            x.TagIcon.Contains(item.ToLower()) ||
                            x.TagColor.Contains(item.ToLower()) ||

                            x.OwnerUsername.Contains(item.ToLower()) ||
                            x.OwnerUserFullname.Contains(item.ToLower()) ||

                            x.MetadataJson.Contains(item.ToLower()) ||

                            x.LabelsJson.Contains(item.ToLower()) ||
                            x.RelatedObjsJson.Contains(item.ToLower()) ||

                            x.Name.Contains(item.ToLower()) ||
                            x.RelatedObjsJson.Contains(item.ToLower())
                    );
                }
                // The combined OR predicate is applied once, after all terms are added.
                queryable = queryable.Where(predicateBuilder);
            }

            if (!string.IsNullOrEmpty(queryModel.FullTextSearch))
            {
                string text = queryModel.FullTextSearch;
                // This is ANDed with the list search, so ListTextSearch ["x"] plus FullTextSearch
                // "y" keeps only rows that match both x and y.
                queryable = queryable.Where(x => x.Name.Contains(text.ToLower()) ||
                            x.Description.Contains(text.ToLower()) ||
                            x.LinkUrl.Contains(text.ToLower()) ||
                            x.TagIcon.Contains(text.ToLower()) ||
                            x.TagColor.Contains(text.ToLower()) ||

                            x.OwnerUsername.Contains(text.ToLower()) ||
                            x.OwnerUserFullname.Contains(text.ToLower()) ||

                            x.MetadataJson.Contains(text.ToLower()) ||

                            x.LabelsJson.Contains(text.ToLower()) ||
                            x.RelatedObjsJson.Contains(text.ToLower()) ||

                            x.Name.Contains(text.ToLower()) ||
                            x.RelatedObjsJson.Contains(text.ToLower())
                    );
            }

            // An OwnerId that does not parse as a Guid, such as "abc", adds no owner filter at all
            // instead of matching nothing.
            if (!string.IsNullOrEmpty(queryModel.OwnerId) && Guid.TryParse(queryModel.OwnerId, out var ownerId))
            {
                queryable = queryable.Where(x => x.OwnerId == ownerId);
            }
            if (!string.IsNullOrEmpty(queryModel.OwnerUsername))
            {
                // Username is a substring match, while LinkUrl below must match exactly.
                queryable = queryable.Where(x => x.OwnerUsername.Contains(queryModel.OwnerUsername));
            }

            if (!string.IsNullOrEmpty(queryModel.LinkUrl))
            {
                queryable = queryable.Where(x => x.LinkUrl == queryModel.LinkUrl);
            }

            if (!string.IsNullOrEmpty(queryModel.RelatedObjId))
            {
                // This is a substring test on the stored JSON text, so a longer value that
                // contains the id also matches.
                queryable = queryable.Where(x => x.RelatedObjsJson.Contains(queryModel.RelatedObjId));
            }

            if (queryModel.CreatedOnDateFrom.HasValue)
            {
                // Both date bounds are inclusive. Giving both bounds limits the creation date to a
                // closed range.
                queryable = queryable.Where(x => x.CreatedOnDate >= queryModel.CreatedOnDateFrom.Value);
            }
            if (queryModel.CreatedOnDateTo.HasValue)
            {
                queryable = queryable.Where(x => x.CreatedOnDate <= queryModel.CreatedOnDateTo.Value);
            }

            var sortOrder = string.Empty;
            // With no sort, or the explicit "-LastModifiedOnDate", ordering is applied here
            // (newest modification first) and an empty sort string is passed on. Any other value
            // is handed to GetPagedAsync as text.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                queryable = queryable.OrderByDescending(x => x.LastModifiedOnDate);
            }
            else
            {
                sortOrder = queryModel.Sort;
            }
            #endregion

            // Page and size are passed through without any range check here, so zero or negative
            // values reach GetPagedAsync as given.
            return await queryable
                .GetPagedAsync(
                    queryModel.CurrentPage.Value,
                    queryModel.PageSize.Value,
                    sortOrder);
        }

        /// <summary>
        /// select an item from DB by Id
        /// </summary>
        /// <param name="id">the key of item</param>
        /// <returns></returns>
        public virtual async Task<MyFavoriteEntity?> FindAsync(Guid applicationId, Guid id)
        {
            // Returns null both when the id is absent and when it belongs to another application.
            return await _dbContext.MyFavorites.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        /// <summary>
        /// Find by link
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="linkUrl"></param>
        /// <returns></returns>
        public virtual async Task<MyFavoriteEntity?> FindByLinkAsync(Guid applicationId, string linkUrl)
        {
            // Matches the link across all owners. No ordering is applied, so when several rows
            // share the link, which one is returned is not fixed.
            return await _dbContext.MyFavorites.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.LinkUrl == linkUrl);
        }

        public async Task<MyFavoriteEntity?> FindByLinkAsync(Guid applicationId, string linkUrl, Guid UserId)
        {
            // Same lookup as above, narrowed to a single owner.
            return await _dbContext.MyFavorites.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.LinkUrl == linkUrl && x.OwnerId == UserId);
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="model"></param>
        /// <param name="actorId"></param>
        /// <returns></returns>
        public virtual async Task<MyFavoriteEntity> SaveAsync(Guid applicationId, MyFavoriteEntity model, Guid actorId)
        {
            // An empty id gets a fresh Guid, so the lookup below finds nothing and the entity is
            // inserted. A supplied id with no row in this application is also inserted under that
            // id.
            if (model.Id == Guid.Empty)
            {
                model.Id = Guid.NewGuid();
            }

            // The row returned here is tracked by the context, which is why changes to exist are
            // saved below.
            var exist = await FindAsync(applicationId, model.Id);

            if (exist == null)
            {
                // On insert, the application and all four audit fields come from the arguments,
                // overwriting any values the caller set on the model.
                model.ApplicationId = applicationId;
                model.CreatedOnDate = DateTime.Now;
                model.LastModifiedOnDate = DateTime.Now;
                model.CreatedByUserId = actorId;
                model.LastModifiedByUserId = actorId;
                await _dbContext.MyFavorites.AddAsync(model);
            }
            else
            {
                // Only the fields listed here are copied. ApplicationId and the creation audit
                // fields keep their stored values.
                exist.OwnerId = model.OwnerId;
                exist.Name = model.Name;
                exist.Description = model.Description;
                exist.LinkUrl = model.LinkUrl;
                exist.IsFavorite = model.IsFavorite;
                exist.TagIcon = model.TagIcon;
                exist.TagColor = model.TagColor;
                exist.LabelsObjs = model.LabelsObjs;

                exist.RelatedObjs = model.RelatedObjs;

                // Modification audit is refreshed on every update, even when no copied field
                // changed.
                exist.LastModifiedOnDate = DateTime.Now;
                exist.LastModifiedByUserId = actorId;
                _dbContext.MyFavorites.Update(exist);
            }
            // One commit covers either the insert or the update.
            await _dbContext.SaveChangesAsync();
            // On the update path this returns the caller's input object, not the tracked row, so
            // fields that were not copied (such as CreatedOnDate) show the input's values.
            return model;
        }

        /// <summary>
        /// Delete an Entity
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="id">the Id of item</param>
        /// <returns></returns>
        public virtual async Task<MyFavoriteEntity?> DeleteAsync(Guid applicationId, Guid id)
        {
            var exist = await _dbContext.MyFavorites.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
            if (exist == null)
            {
                // A missing row, or one from another application, raises ArgumentException with
                // the shared message key, so a null result never reaches the caller.
                throw new ArgumentException(MessageConsts.Message_FavoriteNotFound);
            }

            _dbContext.MyFavorites.Remove(exist);
            await _dbContext.SaveChangesAsync();
            return exist;
        }

        /// <summary>
        /// Delete many records
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public virtual async Task<IEnumerable<Guid>> DeleteManyAsync(Guid applicationId, IEnumerable<Guid> ids)
        {
            // Runs as one query. Ids that are absent or belong to another application are silently
            // skipped.
            var exists = await _dbContext.MyFavorites.Where(x => x.ApplicationId == applicationId && ids.Contains(x.Id)).ToListAsync();
            if (exists == null)
            {
                throw new ArgumentException(MessageConsts.Message_FavoriteNotFound);
            }

            // All matched rows are removed and committed in a single SaveChangesAsync.
            _dbContext.MyFavorites.RemoveRange(exists);
            await _dbContext.SaveChangesAsync();
            // Returns only the ids actually deleted: with ids [A,B,C] and only A and B stored, the
            // result is [A,B]; an empty id list yields an empty result.
            return exists.Select(x => x.Id);
        }
    }
}
