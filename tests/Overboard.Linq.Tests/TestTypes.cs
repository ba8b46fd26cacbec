using System;
using System.Linq.Expressions;

namespace Overboard.Linq.Tests
{
  /// <summary>
  /// An item whose marked members only work mapped: their own bodies throw.
  /// </summary>
  public class Item
  {
    static readonly Expression<Func<Item, int>> DoubledTarget = i => i.Value * 2;
    static readonly Expression<Func<Item, int>> QuadrupledTarget = i => i.Doubled * 2;

    static ExpressionMethod<Item, int> SquaredTarget
    {
      get { return ExpressionMethod.Create((Item i) => i.Value * i.Value); }
    }

    static Expression<Func<int, int, int>> AddTarget()
    {
      return (a, b) => a + b;
    }

    static Expression<Func<Item, int, bool>> IsOverTarget()
    {
      return (i, limit) => i.Value > limit;
    }

    static Expression<Func<Item, int>> OverloadedTarget(int unused)
    {
      throw new NotSupportedException();
    }

    static Expression<Func<Item, int>> OverloadedTarget()
    {
      return i => -i.Value;
    }

    static Expression<Func<Item, int>> ParametersOnlyTarget(int unused)
    {
      throw new NotSupportedException();
    }

    /// <summary>A target that is null.</summary>
    public static readonly Expression<Func<Item, int>> NullTarget = null;

    /// <summary>A target of another type.</summary>
    public static readonly string WrongTypeTarget = "not a lambda";

    /// <summary>The item's value.</summary>
    public int Value;

    /// <summary>A field mapped to an <see cref="ExpressionMethod"/>; unmapped, it stays 0.</summary>
    [MapToExpression("SquaredTarget")]
    public int Squared;

    /// <summary>Creates an item.</summary>
    public Item(int value)
    {
      Value = value;
    }

    /// <summary>Mapped to a static field's lambda.</summary>
    [MapToExpression("DoubledTarget")]
    public int Doubled { get { throw new NotSupportedException(); } }

    /// <summary>Mapped to a lambda that uses another mapped member.</summary>
    [MapToExpression("QuadrupledTarget")]
    public int Quadrupled { get { throw new NotSupportedException(); } }

    /// <summary>Mapped to a parameterless method beside one with parameters.</summary>
    [MapToExpression("OverloadedTarget")]
    public int Overloaded { get { throw new NotSupportedException(); } }

    /// <summary>Mapped to a method that takes parameters only.</summary>
    [MapToExpression("ParametersOnlyTarget")]
    public int ParametersOnly { get { throw new NotSupportedException(); } }

    /// <summary>Mapped to a member that does not exist.</summary>
    [MapToExpression("NoSuchTarget")]
    public int Missing { get { throw new NotSupportedException(); } }

    /// <summary>Mapped to a null field.</summary>
    [MapToExpression("NullTarget")]
    public int Null { get { throw new NotSupportedException(); } }

    /// <summary>Mapped to a string.</summary>
    [MapToExpression("WrongTypeTarget")]
    public int WrongType { get { throw new NotSupportedException(); } }

    /// <summary>A static method mapped to a lambda of its arguments.</summary>
    [MapToExpression("AddTarget")]
    public static int Add(int a, int b)
    {
      throw new NotSupportedException();
    }

    /// <summary>An instance method mapped to a lambda of its receiver and arguments.</summary>
    [MapToExpression("IsOverTarget")]
    public bool IsOver(int limit)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>A shape whose area only works mapped.</summary>
  public class Shape
  {
    /// <summary>The shape's side.</summary>
    public int Side;

    /// <summary>The shape's area.</summary>
    public virtual int Area { get { throw new NotSupportedException(); } }
  }

  /// <summary>A shape that overrides the area.</summary>
  public class Square : Shape
  {
    /// <summary>The square's area.</summary>
    public override int Area { get { throw new NotSupportedException(); } }
  }
}
