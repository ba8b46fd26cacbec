/*
 * Checks that queries wrapped by AsMapped swap marked members for their target expressions before
 * running over in-memory arrays of the test types. Each test builds its own query from Items or
 * Squares, so no state is shared between tests. The cases cover properties, fields, static and
 * instance methods, ExpressionMethod calls, explicit mappings, query text and the errors for bad
 * targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Xunit;

namespace Overboard.Linq.Tests
{
  public class MappedQueryTests
  {
    /// <summary>
    /// Values 1, 2 and 3, so the mapped Doubled gives 2, 4, 6 and the mapped Squared gives 1, 4, 9.
    /// </summary>
    static IQueryable<Item> Items()
    {
      return new[] { new Item(1), new Item(2), new Item(3) }.AsQueryable();
    }

    static IQueryable<Square> Squares()
    {
      return new[] { new Square { Side = 2 }, new Square { Side = 3 } }.AsQueryable();
    }

    [Fact]
    public void ExpressionMethodWrapsAndCallsItsLambda()
    {
      Expression<Func<int, int, int>> lambda = (a, b) => a + b;
      var add = ExpressionMethod.Create(lambda);
      Assert.Equal(5, add.Invoke(2, 3));
      Assert.Same(lambda, add.Expression);
      // Reading Invoke twice must give the very same delegate instance.
      Assert.Same(add.Invoke, add.Invoke);
      var seen = new List<int>();
      // A lambda with no result, here a call to List.Add, can be wrapped and invoked too.
      ExpressionMethod.Create((int x) => seen.Add(x)).Invoke(4);
      Assert.Equal(new[] { 4 }, seen);
      Assert.Throws<ArgumentNullException>(() => new ExpressionMethod<Func<int>>(null));
    }

    [Fact]
    public void MappedPropertyAndFieldRunInAQuery()
    {
      var mapped = Items().AsMapped();
      // Doubled > 2 keeps items 2 and 3, whose Squared values are 4 and 9; Doubled's own getter
      // throws, so passing shows the mapping was used.
      Assert.Equal(new[] { 4, 9 }, mapped.Where(i => i.Doubled > 2).Select(i => i.Squared).ToList());
      // Ordering by -Doubled sorts -6, -4, -2, so the values come out as 3, 2, 1.
      Assert.Equal(new[] { 3, 2, 1 }, mapped.OrderBy(i => -i.Doubled).Select(i => i.Value).ToList());
      Assert.Equal(2, mapped.Count(i => i.Squared > 1));
      Assert.Equal(4, mapped.Select(i => i.Doubled).First(d => d > 3));
    }

    [Fact]
    public void MappedStaticAndInstanceMethodsRunInAQuery()
    {
      var mapped = Items().AsMapped();
      Assert.Equal(new[] { 11, 12, 13 }, mapped.Select(i => Item.Add(i.Value, 10)).ToList());
      // The receiver i becomes the lambda's first parameter and 2 becomes limit, so only value 3
      // passes.
      Assert.Equal(new[] { 3 }, mapped.Where(i => i.IsOver(2)).Select(i => i.Value).ToList());
    }

    [Fact]
    public void EachExpressionMethodInAQueryGivesItsOwnExpression()
    {
      var twice = ExpressionMethod.Create((int x) => x * 2);
      var thrice = ExpressionMethod.Create((int x) => x * 3);
      // For 1 this is 2 + 3 = 5 and for 2 it is 4 + 6 = 10, which holds only if each call keeps
      // its own lambda.
      var result = new[] { 1, 2 }.AsQueryable().AsMapped().Select(x => twice.Invoke(x) + thrice.Invoke(x)).ToList();
      Assert.Equal(new[] { 5, 10 }, result);
    }

    [Fact]
    public void ExplicitMappingSetThroughAnOverrideReplacesTheMember()
    {
      var mapped = Squares().AsMapped(typeof(Square).GetProperty("Area"), (Square s) => s.Side * s.Side);
      Assert.Equal(new[] { 4, 9 }, mapped.Select(s => s.Area).ToList());

      // A query that names the override itself finds the mapping too.
      var s = Expression.Parameter(typeof(Square), "s");
      // The access is built by hand from Square's own Area property, rather than Shape's.
      var area = Expression.Lambda<Func<Square, int>>(Expression.Property(s, typeof(Square).GetProperty("Area")), s);
      Assert.Equal(new[] { 4, 9 }, mapped.Select(area).ToList());
    }

    [Fact]
    public void TranslatedQueryTextShowsTheMappedExpression()
    {
      var text = Items().AsMapped().Where(i => i.Doubled > 2).ToString();
      Assert.Contains("(i.Value * 2)", text);
      Assert.DoesNotContain("Doubled", text);
    }

    [Fact]
    public void BadMappingTargetsAreReported()
    {
      var mapped = Items().AsMapped();
      // A target name with no member, and a field holding null, both raise MissingMemberException.
      Assert.Throws<MissingMemberException>(() => mapped.Select(i => i.Missing).ToList());
      Assert.Throws<MissingMemberException>(() => mapped.Select(i => i.Null).ToList());
      var error = Assert.Throws<InvalidCastException>(() => mapped.Select(i => i.WrongType).ToList());
      Assert.Contains("WrongTypeTarget", error.Message);
      Assert.Contains("LambdaExpression", error.Message);
      Assert.Contains("ExpressionMethod", error.Message);
    }

    [Fact]
    public void AsMappedOnAMappedQueryKeepsItAndItsMappings()
    {
      var mapped = Squares().AsMapped(typeof(Shape).GetProperty("Area"), (Square s) => s.Side);
      // A second AsMapped gives back the same object.
      Assert.Same(mapped, mapped.AsMapped());
    }

    [Fact]
    public void ExplicitMappingIsFoundBeforeTheAttribute()
    {
      // Times ten from the explicit mapping wins over the attribute's times two.
      var mapped = Items().AsMapped(typeof(Item).GetProperty("Doubled"), (Item i) => i.Value * 10);
      Assert.Equal(new[] { 10, 20, 30 }, mapped.Select(i => i.Doubled).ToList());
    }

    [Fact]
    public void MethodTargetWithParametersIsPassedOver()
    {
      var mapped = Items().AsMapped();
      // The parameterless OverloadedTarget is picked, giving -1, -2, -3; ParametersOnlyTarget has
      // no such overload.
      Assert.Equal(new[] { -1, -2, -3 }, mapped.Select(i => i.Overloaded).ToList());
      Assert.Throws<MissingMemberException>(() => mapped.Select(i => i.ParametersOnly).ToList());
    }

    [Fact]
    public void MappedLambdaUsingAnotherMappedMemberIsExpanded()
    {
      // Quadrupled's target uses Doubled, which is expanded in turn: 1 * 2 * 2 = 4.
      Assert.Equal(new[] { 4, 8, 12 }, Items().AsMapped().Select(i => i.Quadrupled).ToList());
    }
  }
}
