using System;
using System.Linq.Expressions;

namespace Overboard.Linq
{
  /// <summary>
  /// Lets the visitor read the lambda without knowing the closed generic TDelegate.
  /// </summary>
  internal interface IExpressionMethod
  {
    LambdaExpression Expression { get; }
  }

  /// <summary>
  /// An <see cref="Expression"/> wrapper that compiles itself and can be mapped with the <see cref="MapToExpressionAttribute"/>.
  /// </summary>
  /// <typeparam name="TDelegate">This is expected to be a <see cref="Func{TResult}"/> or <see cref="Func{T,TResult}"/>.</typeparam>
  public class ExpressionMethod<TDelegate> : IExpressionMethod
  {
    readonly Expression<TDelegate> _exp;
    readonly TDelegate _del;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class.
    /// </summary>
    /// <param name="expression">The expression to wrap.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="expression"/> is <see langword="null"/>.
    /// </exception>
    public ExpressionMethod(Expression<TDelegate> expression)
    {
      if (expression == null)
      {
        throw new ArgumentNullException("expression");
      }
      _exp = expression;
      // Compilation is eager, so an expression that cannot compile throws here at construction
      // rather than at the first call.
      _del = expression.Compile();
    }

    /// <summary>Gets the wrapped expression.</summary>
    public Expression<TDelegate> Expression { get { return _exp; } }

    /// <summary>A delegate to the compiled wrapped expression.</summary>
    [MapToExpression("_exp")]
    public TDelegate Invoke { get { return _del; } }

    /// <summary>
    /// Explicit implementation keeps the typed Expression property as the public surface.
    /// </summary>
    LambdaExpression IExpressionMethod.Expression
    {
      get { return Expression; }
    }
  }
}
