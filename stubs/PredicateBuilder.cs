// Stand-in for the maker's framework (GALREVAN.Framework.Common.Extensions.PredicateBuilder), which can't be
// had here. The combining is handed on to LinqKit, whose result EF Core translates to SQL.
using System;
using System.Linq.Expressions;

namespace GALREVAN.Framework.Common.Extensions
{
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> False<T>() => x => false;

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
            => LinqKit.PredicateBuilder.Or(left, right);
    }
}
