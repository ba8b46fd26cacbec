using System;
using System.Linq.Expressions;

namespace Overboard.Linq
{
  /// <summary>
  /// An <see cref="Expression"/> wrapper that compiles itself and can be mapped with the <see cref="MapToExpressionAttribute"/>.
  /// </summary>
  /// <typeparam name="T">The type of the first parameter of the wrapped <see cref="Func{T,TResult}"/>.</typeparam>
  /// <typeparam name="TResult">The return type of the wrapped <see cref="Func{T,TResult}"/>.</typeparam>
  public class ExpressionMethod<T, TResult> : ExpressionMethod<Func<T, TResult>>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ExpressionMethod{T, TResult}"/> class.
    /// </summary>
    /// <param name="expression">The expression to wrap.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="expression"/> is <see langword="null"/>.
    /// </exception>
    public ExpressionMethod(Expression<Func<T, TResult>> expression)
      : base(expression)
    {
    }
  }
}
