using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IQToolkit;

namespace Overboard.Linq
{
  internal class MappedQuery<T> : Query<T>, IMappedQuery<T>
  {
    /// <summary>
    /// Each wrap creates its own provider, so mappings belong to this query and to queries built
    /// from it.
    /// </summary>
    public MappedQuery(IQueryable<T> source) : base(new MappedQueryProvider(source.Provider), source.Expression) { }

    private MappedQueryProvider Provider
    {
      get { return (MappedQueryProvider)((IQueryable)this).Provider; }
    }

    /// <summary>
    /// Sets the expression to replace usages of <paramref name="member"/>.
    /// </summary>
    /// <param name="member">The target member of the <paramref name="expression"/> map.</param>
    /// <param name="expression">The expression to replace usages of <paramref name="member"/>.</param>
    public void SetMapping(MemberInfo member, LambdaExpression expression)
    {
      Provider.SetMapping(member, expression);
    }

    /// <summary>
    /// Sets the expression to replace usages of <paramref name="member"/>.
    /// </summary>
    /// <typeparam name="TResult">The type of the elements of <paramref name="expression"/>.</typeparam>
    /// <param name="member">The target member of the <paramref name="expression"/> map.</param>
    /// <param name="expression">The expression to replace usages of <paramref name="member"/>.</param>
    public void SetMapping<TResult>(MemberInfo member, Expression<Func<T, TResult>> expression)
    {
      Provider.SetMapping(member, expression);
    }
  }
}
