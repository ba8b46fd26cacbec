using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Overboard.Linq
{
  /// <summary>
  /// A query with mapping extensions.
  /// </summary>
  /// <typeparam name="T">The type of the elements of the queryable.</typeparam>
  public interface IMappedQuery<T> : IQueryable<T>
  {
    /// <summary>
    /// Sets the expression to replace usages of <paramref name="member"/>.
    /// </summary>
    /// <typeparam name="TResult">The type of the elements of <paramref name="expression"/>.</typeparam>
    /// <param name="member">The target member of the <paramref name="expression"/> map.</param>
    /// <param name="expression">The expression to replace usages of <paramref name="member"/>.</param>
    void SetMapping<TResult>(MemberInfo member, Expression<Func<T, TResult>> expression);
  }
}
