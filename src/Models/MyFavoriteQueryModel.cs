using System;
using System.Collections.Generic;

namespace GALREVAN.PersonalizationService.Models.MyFavorite
{
    public class MyFavoriteQueryModel
    {
        public int? PageSize { get; set; }
        public int? CurrentPage { get; set; }
        public string? Sort { get; set; }
        public List<string>? ListTextSearch { get; set; }
        public string? FullTextSearch { get; set; }
        public string? OwnerId { get; set; }
        public string? OwnerUsername { get; set; }
        public string? LinkUrl { get; set; }
        public string? RelatedObjId { get; set; }
        public DateTime? CreatedOnDateFrom { get; set; }
        public DateTime? CreatedOnDateTo { get; set; }
    }
}
