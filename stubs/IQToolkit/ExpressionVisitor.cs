// Stands in for the IQToolkit package, which no registry here serves: just the members that
// Overboard.Linq calls.
using System.Linq.Expressions;

namespace IQToolkit
{
  /// <summary>
  /// A visitor of expression trees whose traversal of every node type is that of
  /// <see cref="System.Linq.Expressions.ExpressionVisitor"/>.
  /// </summary>
  public abstract class ExpressionVisitor : System.Linq.Expressions.ExpressionVisitor
  {
    /// <summary>
    /// Visits a field or property access; by default, its receiver.
    /// </summary>
    /// <param name="m">The member access to visit.</param>
    /// <returns>The visited expression.</returns>
    protected virtual Expression VisitMemberAccess(MemberExpression m)
    {
      return base.VisitMember(m);
    }

    /// <summary>
    /// Hands a member access on to <see cref="VisitMemberAccess"/>.
    /// </summary>
    /// <param name="node">The member access to visit.</param>
    /// <returns>The visited expression.</returns>
    protected sealed override Expression VisitMember(MemberExpression node)
    {
      return VisitMemberAccess(node);
    }
  }
}
