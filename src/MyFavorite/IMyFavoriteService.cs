using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.MyFavorite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyConsts = GALREVAN.PersonalizationService.Business.MyFavorite.IMyFavoriteService;
namespace GALREVAN.PersonalizationService.Business.MyFavorite
{
    /// <summary>
    /// Contract for favourite links, where every call is scoped by applicationId. Saving inserts or
    /// updates by Id and stamps the actor as last modifier.
    /// </summary>
    public interface IMyFavoriteService
    {
        /// <summary>
        /// Message key thrown by the delete methods when nothing matches. Clients receive this key,
        /// not display text.
        /// </summary>
        const string Message_FavoriteNotFound = "MyFavoriteNotFound";

        /// <summary>
        /// Get all data from DB by search query model
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        Task<Framework.Common.Pagination<MyFavoriteEntity>> GetAllAsync(Guid applicationId, MyFavoriteQueryModel queryModel);

        /// <summary>
        /// select an item from DB by Id
        /// </summary>
        /// <param name="id">the key of item</param>
        /// <returns></returns>
        Task<MyFavoriteEntity> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Find by Link
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="linkUrl"></param>
        /// <returns></returns>
        Task<MyFavoriteEntity> FindByLinkAsync(Guid applicationId, string linkUrl);

        /// <summary>
        /// Same lookup as the link overload above, but limited to links owned by UserId.
        /// </summary>
        Task<MyFavoriteEntity> FindByLinkAsync(Guid applicationId, string linkUrl, Guid UserId);

        /// <summary>
        /// Save an item
        /// </summary>
        /// <param name="favoriteEntity"></param>
        /// <returns></returns>
        Task<MyFavoriteEntity> SaveAsync(Guid applicationId, MyFavoriteEntity favoriteEntity, Guid actorId);

        /// <summary>
        /// Delete an item by Id
        /// </summary>
        /// <param name="id"></param>
        Task<MyFavoriteEntity> DeleteAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Delete many item by Ids
        /// </summary>
        /// <param name="ids"></param>
        Task<IEnumerable<Guid>> DeleteManyAsync(Guid applicationId, IEnumerable<Guid> ids);
    }
}
