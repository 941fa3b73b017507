// Stand-in for the maker's framework (GALREVAN.Framework.DB.Extensions), which can't be had here.
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GALREVAN.Framework.Common;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.Framework.DB.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Counts the query, then returns its 1-based page. The sort names fields, comma-separated,
        /// "-Field" descending and "Field" or "+Field" ascending; it comes after an ordering that the
        /// query already carries. An empty sort leaves the query's own order.
        /// </summary>
        public static async Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            if (!string.IsNullOrWhiteSpace(sort))
            {
                var ordering = string.Join(", ", sort
                    .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(field => field.StartsWith('-') ? field.Substring(1) + " descending" : field.TrimStart('+')));
                query = IsOrdered(query.Expression)
                    ? ((IOrderedQueryable<T>)query).ThenBy(ordering)
                    : query.OrderBy(ordering);
            }

            return new Pagination<T>
            {
                TotalCount = await query.CountAsync(),
                Items = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync(),
                CurrentPage = currentPage,
                PageSize = pageSize
            };
        }

        private static bool IsOrdered(Expression expression)
            => expression is MethodCallExpression call
               && call.Method.DeclaringType == typeof(Queryable)
               && (call.Method.Name.StartsWith("OrderBy") || call.Method.Name.StartsWith("ThenBy"));
    }
}
