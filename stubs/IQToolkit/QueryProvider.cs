// Stands in for the IQToolkit package, which no registry here serves: just the members that
// Overboard.Linq calls.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace IQToolkit
{
  /// <summary>
  /// A query provider whose queries are <see cref="Query{T}"/> instances over this same provider.
  /// </summary>
  public abstract class QueryProvider : IQueryProvider
  {
    /// <summary>
    /// Creates a query of this provider for an expression.
    /// </summary>
    /// <typeparam name="S">The type of the elements of the query.</typeparam>
    /// <param name="expression">The expression of the query.</param>
    /// <returns>A new query.</returns>
    public IQueryable<S> CreateQuery<S>(Expression expression)
    {
      return new Query<S>(this, expression);
    }

    /// <summary>
    /// Creates a query of this provider for an expression whose elements are of the expression's sequence type.
    /// </summary>
    /// <param name="expression">The expression of the query.</param>
    /// <returns>A new query.</returns>
    public IQueryable CreateQuery(Expression expression)
    {
      var elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
        .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IQueryable<>))
        .GetGenericArguments()[0];
      return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), this, expression);
    }

    /// <summary>
    /// Executes an expression and returns its result.
    /// </summary>
    /// <typeparam name="S">The type of the result.</typeparam>
    /// <param name="expression">The expression to execute.</param>
    /// <returns>The result.</returns>
    public S Execute<S>(Expression expression)
    {
      return (S)Execute(expression);
    }

    /// <summary>
    /// Executes an expression and returns its result.
    /// </summary>
    /// <param name="expression">The expression to execute.</param>
    /// <returns>The result.</returns>
    public abstract object Execute(Expression expression);

    /// <summary>
    /// Gets the text of a query, as this provider would run it.
    /// </summary>
    /// <param name="expression">The expression of the query.</param>
    /// <returns>The query text.</returns>
    public abstract string GetQueryText(Expression expression);
  }
}
