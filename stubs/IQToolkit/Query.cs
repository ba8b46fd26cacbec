// Stands in for the IQToolkit package, which no registry here serves: just the members that
// Overboard.Linq calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IQToolkit
{
  /// <summary>
  /// A query whose expression a <see cref="QueryProvider"/> executes.
  /// </summary>
  /// <typeparam name="T">The type of the elements of the query.</typeparam>
  public class Query<T> : IOrderedQueryable<T>
  {
    readonly QueryProvider _provider;
    readonly Expression _expression;

    /// <summary>
    /// Initializes a new instance of the <see cref="Query{T}"/> class.
    /// </summary>
    /// <param name="provider">The provider that executes the query.</param>
    /// <param name="expression">The expression of the query.</param>
    public Query(QueryProvider provider, Expression expression)
    {
      _provider = provider;
      _expression = expression;
    }

    Expression IQueryable.Expression
    {
      get { return _expression; }
    }

    Type IQueryable.ElementType
    {
      get { return typeof(T); }
    }

    IQueryProvider IQueryable.Provider
    {
      get { return _provider; }
    }

    /// <summary>
    /// Enumerates the items that the provider computes from the query's expression.
    /// </summary>
    /// <returns>An enumerator of the items.</returns>
    public IEnumerator<T> GetEnumerator()
    {
      return ((IEnumerable<T>)_provider.Execute(_expression)).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Gets the query text of the provider.
    /// </summary>
    /// <returns>The query text.</returns>
    public override string ToString()
    {
      return _provider.GetQueryText(_expression);
    }
  }
}
