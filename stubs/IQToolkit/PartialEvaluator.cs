// Stands in for the IQToolkit package, which no registry here serves: just the members that
// Overboard.Linq calls.
using System;
using System.Linq.Expressions;

namespace IQToolkit
{
  /// <summary>
  /// Computes the parts of an expression that can be computed before the query runs.
  /// </summary>
  public static class PartialEvaluator
  {
    /// <summary>
    /// Replaces each largest subtree whose nodes all pass <paramref name="canBeEvaluated"/> by a constant holding its value.
    /// </summary>
    /// <param name="expression">The expression to evaluate in part.</param>
    /// <param name="canBeEvaluated">Tells whether a node may be computed locally.</param>
    /// <returns>The expression with its computed parts as constants.</returns>
    public static Expression Eval(Expression expression, Func<Expression, bool> canBeEvaluated)
    {
      return new SubtreeEvaluator(canBeEvaluated).Visit(expression);
    }

    class SubtreeEvaluator : System.Linq.Expressions.ExpressionVisitor
    {
      readonly Func<Expression, bool> _canBeEvaluated;

      public SubtreeEvaluator(Func<Expression, bool> canBeEvaluated)
      {
        _canBeEvaluated = canBeEvaluated;
      }

      public override Expression Visit(Expression node)
      {
        if (node == null || node.NodeType == ExpressionType.Constant)
        {
          return node;
        }
        if (new Check(_canBeEvaluated).Passes(node))
        {
          var value = Expression.Lambda(node).Compile().DynamicInvoke();
          return Expression.Constant(value, node.Type);
        }
        return base.Visit(node);
      }
    }

    class Check : System.Linq.Expressions.ExpressionVisitor
    {
      readonly Func<Expression, bool> _canBeEvaluated;
      bool _passes = true;

      public Check(Func<Expression, bool> canBeEvaluated)
      {
        _canBeEvaluated = canBeEvaluated;
      }

      public bool Passes(Expression node)
      {
        Visit(node);
        return _passes;
      }

      public override Expression Visit(Expression node)
      {
        if (node != null && _passes)
        {
          _passes = _canBeEvaluated(node);
          base.Visit(node);
        }
        return node;
      }
    }
  }
}
