// Stand-in for the maker's framework (GALREVAN.Framework.Common.Pagination), which can't be had here.
using System.Collections.Generic;

namespace GALREVAN.Framework.Common
{
    /// <summary>
    /// One page of a query's results.
    /// </summary>
    public class Pagination<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int TotalCount { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
