using System;
using System.Collections.Generic;

namespace GALREVAN.PersonalizationService.Models.TodoTask
{
    public class TodoTaskQueryModel
    {
        public int? PageSize { get; set; }
        public int? CurrentPage { get; set; }
        public string? Sort { get; set; }
        public List<string>? Labels { get; set; }
        public List<string>? ListTextSearch { get; set; }
        public string? FullTextSearch { get; set; }
        /// <summary>
        /// Guid.Empty means no owner filter.
        /// </summary>
        public Guid OwnerId { get; set; }
    }
}
