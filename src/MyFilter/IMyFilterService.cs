using GALREVAN.Framework.Common;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.MyFilter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyConsts = GALREVAN.PersonalizationService.Business.MyFilter.IMyFilterService;

namespace GALREVAN.PersonalizationService.Business.MyFilter
{
    /// <summary>
    /// Contract for saved search filters, scoped by applicationId. Filters are grouped by a filter
    /// object, carry a code, and one per filter object can be marked default.
    /// </summary>
    public interface IMyFilterService
    {
        /// <summary>
        /// These constants are message keys, not display text. Message_MyFilterCostExists carries
        /// the key "MyFilterCodeExists" and is referred to by that name.
        /// </summary>
        const string Message_MyFilterNotFound = "MyFilterNotFound";
        const string Message_MyFilterCostExists = "MyFilterCodeExists";

        /// <summary>
        /// Get all data from DB by search query model
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        Task<Pagination<MyFilterEntity>> GetAllAsync(Guid applicationId, MyFilterQueryModel queryModel);

        /// <summary>
        /// select an item from DB by Id
        /// </summary>
        /// <param name="id">the key of item</param>
        /// <returns></returns>
        Task<MyFilterEntity> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// select items from DB by Filter Object
        /// </summary>
        /// <param name="filterObject">the filter object of items</param>
        /// <returns></returns>
        Task<IEnumerable<MyFilterEntity>> FindByFilterObjectAsync(Guid applicationId, string filterObject);

        /// <summary>
        /// Select an item by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        Task<MyFilterEntity> FindByCodeAsync(Guid applicationId, string code, Guid actorId);

        /// <summary>
        /// Check if 'code' is available.
        /// </summary>
        /// <param name="code">the code to check</param>
        /// <param name="id">but ignore for myFilter with Id. if client send myFilter with Id and actually we've record in DB</param>
        /// <param name="actorId"></param>
        /// <returns>true if no item with an ID other than id has 'code' in database</returns>
        Task<bool> IsCodeAvailable(Guid applicationId, string code, Guid? id, Guid actorId);

        /// <summary>
        /// Save item to DB. If id is not null, make a UPDATE, ADD otherwise
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<MyFilterEntity> SaveAsync(Guid applicationId, MyFilterEntity model, Guid actorId);

        /// <summary>
        /// Save many items to DB. If id is not null, make a UPDATE, ADD otherwise
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        Task<IEnumerable<MyFilterEntity>> SaveAsync(Guid applicationId, IEnumerable<MyFilterEntity> models, Guid actorId);
        /// <summary>
        /// Marks the filter with this id as the default for filterObject, acting as actorId. The
        /// result may be null.
        /// </summary>
        Task<MyFilterEntity?> UpdateIsDefaultMyFilter(Guid applicationId, string filterObject, Guid id, Guid actorId);


        /// <summary>
        /// Delete an item by Id
        /// </summary>
        /// <param name="id"></param>
        Task<MyFilterEntity?> DeleteAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Delete many item by Ids
        /// </summary>
        /// <param name="ids"></param>
        Task<IEnumerable<Guid>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids);
    }
}
