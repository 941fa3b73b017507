namespace GALREVAN.PersonalizationService.Models.MyFilter
{
    public class MyFilterQueryModel
    {
        public int? PageSize { get; set; }
        public int? CurrentPage { get; set; }
        public string? Sort { get; set; }
        /// <summary>
        /// Matches Name or Code.
        /// </summary>
        public string? FullTextSearch { get; set; }
        /// <summary>
        /// Matches FilterObject exactly.
        /// </summary>
        public string? FilterObject { get; set; }
    }
}
