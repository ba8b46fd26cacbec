using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IQToolkit;

namespace Overboard.Linq
{
  /// <summary>
  /// A translating query and mapping extensions.
  /// </summary>
  public static class MappedQueryExtensions
  {
    /// <summary>
    /// Gets the source query as a mapped query, which can use map member expressions.
    /// </summary>
    /// <typeparam name="TElement">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <param name="source">The source query.</param>
    /// <returns>A mapped query.</returns>
    public static IMappedQuery<TElement> AsMapped<TElement>(this IQueryable<TElement> source)
    {
      // An existing mapped query is reused rather than wrapped again, so its provider and mappings
      // carry over.
      return (source as IMappedQuery<TElement>) ?? new MappedQuery<TElement>(source);
    }

    /// <summary>
    /// Gets the source query as a mapped query, which can use map member expressions and sets a member mapping.
    /// </summary>
    /// <typeparam name="TElement">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <typeparam name="TResult">The type of the elements of <paramref name="expression"/>.</typeparam>
    /// <param name="source">The source query.</param>
    /// <param name="member">The target member of the <paramref name="expression"/> map.</param>
    /// <param name="expression">The expression to replace usages of <paramref name="member"/>.</param>
    /// <returns>A mapped query.</returns>
    public static IMappedQuery<TElement> AsMapped<TElement, TResult>(this IQueryable<TElement> source, MemberInfo member, Expression<Func<TElement, TResult>> expression)
    {
      var mapped = source.AsMapped();
      mapped.SetMapping(member, expression);
      return mapped;
    }
  }

  internal class MappedQueryProvider : QueryProvider
  {
    readonly IQueryProvider _provider;
    readonly Dictionary<MemberInfo, LambdaExpression> _mappings = new Dictionary<MemberInfo, LambdaExpression>();

    public MappedQueryProvider(IQueryProvider provider)
    {
      _provider = provider;
    }

    public override object Execute(Expression expression)
    {
      // A sequence runs through the source provider's CreateQuery, a single result through its
      // Execute.
      if (typeof(IQueryable).IsAssignableFrom(expression.Type))
      {
        return _provider.CreateQuery(Translate(expression));
      }
      return _provider.Execute(Translate(expression));
    }

    internal Expression Translate(Expression exp)
    {
      // Partial evaluation must run first: it turns captured ExpressionMethod instances into
      // constants, which instance-level attribute lookup needs.
      exp = PartialEvaluator.Eval(exp, CanBeEvaluatedLocally);
      exp = new MappedQueryVisitor(GetMapping).Replace(exp);
      return exp;
    }

    private bool CanBeEvaluatedLocally(Expression expression)
    {
      var constantExp = expression as ConstantExpression;
      if (constantExp != null)
      {
        var constantQuery = constantExp.Value as IQueryable;
        if (constantQuery != null)
        {
          // Queries of this same provider are left unevaluated; evaluating them would re-enter
          // this provider.
          return constantQuery.Provider != this;
        }
      }
      var memberExp = expression as MemberExpression;
      if (memberExp != null)
      {
        // Members declared on wrappers such as Invoke stay as member accesses so the visitor can
        // still replace them.
        return !typeof(IExpressionMethod).IsAssignableFrom(memberExp.Member.DeclaringType);
      }
      var methodExp = expression as MethodCallExpression;
      if (methodExp != null)
      {
        if (methodExp.Method.DeclaringType == typeof(Queryable) || methodExp.Method.DeclaringType == typeof(Enumerable))
        {
          // Queryable and Enumerable operators are kept as calls for the underlying provider to
          // translate.
          return false;
        }
      }
      if (expression.NodeType == ExpressionType.Convert
        && expression.Type == typeof(object))
      {
        // A boxing conversion to object may be evaluated locally.
        return true;
      }
      // Parameters and lambdas can never be evaluated locally.
      return expression.NodeType != ExpressionType.Parameter
        && expression.NodeType != ExpressionType.Lambda;
    }

    private LambdaExpression GetMapping(MemberInfo member)
    {
      // Returns null when the member has no explicit mapping. Looked up under the base definition,
      // as SetMapping stores it.
      return _mappings.TryGetValue(TypeSystem.GetBaseDefinition(member));
    }

    public void SetMapping(MemberInfo member, LambdaExpression expression)
    {
      // Stores under the base definition, so a mapping set through an override is keyed by the
      // member that declares it first.
      member = TypeSystem.GetBaseDefinition(member);
      _mappings[member] = expression;
    }

    public override string GetQueryText(Expression expression)
    {
      return Translate(expression).ToString();
    }
  }

  internal static class DictionaryExtensions
  {
    public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
    {
      return source.TryGetValue(key, default(TValue));
    }

    public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
    {
      TValue value;
      if (!source.TryGetValue(key, out value))
      {
        return defaultValue;
      }
      return value;
    }
  }

  internal class MappedQueryVisitor : IQToolkit.ExpressionVisitor
  {
    readonly Func<MemberInfo, LambdaExpression> _mappingLookup;
    readonly IDictionary<MemberInfo, LambdaExpression> _mappings = new Dictionary<MemberInfo, LambdaExpression>();
    static readonly PropertyInfo ExpressionMethodInvoke = typeof(ExpressionMethod<>).GetProperty("Invoke");

    public MappedQueryVisitor(Func<MemberInfo, LambdaExpression> mappingLookup)
    {
      _mappingLookup = mappingLookup;
    }

    protected override Expression VisitMemberAccess(MemberExpression m)
    {
      // Children are visited first, so the receiver is already rewritten when the member is
      // mapped.
      m = (MemberExpression)base.VisitMemberAccess(m);
      return MapMember(m);
    }

    private Expression MapMember(MemberExpression node)
    {
      var lambda = GetLambda(node.Expression, node.Member);
      if (lambda != null)
      {
        if (!IsExpressionMethodInvoke(node))
        {
          // The mapped lambda receives the receiver as its only argument, so it must take one
          // parameter of the receiver's type. The result is visited again to expand nested
          // mappings.
          return Visit(Expression.Invoke(lambda, node.Expression));
        }
        else
        {
          // For Invoke the lambda itself replaces the delegate, so an enclosing invocation applies
          // it to the original arguments.
          return Visit(lambda);
        }
      }
      return node;
    }

    private static bool IsExpressionMethodInvoke(MemberExpression m)
    {
      // Compared by token and module because Invoke on a closed generic type is a different
      // PropertyInfo from the one on the open generic type.
      return m.Member.MetadataToken == ExpressionMethodInvoke.MetadataToken
        && m.Member.Module == ExpressionMethodInvoke.Module;
    }

    protected override Expression VisitMethodCall(MethodCallExpression m)
    {
      m = (MethodCallExpression)base.VisitMethodCall(m);
      var lambda = GetLambda(m.Object, m.Method);
      if (lambda != null)
      {
        // An instance method's receiver becomes the first lambda argument, followed by the call
        // arguments in order.
        return Visit(Expression.Invoke(lambda, CollectArguments(m)));
      }
      return m;
    }

    private static IEnumerable<Expression> CollectArguments(MethodCallExpression m)
    {
      IEnumerable<Expression> args = m.Arguments;
      if (!m.Method.IsStatic)
      {
        args = Enumerable.Repeat(m.Object, 1).Concat(args);
      }
      return args;
    }

    private LambdaExpression GetLambda(Expression receiver, MemberInfo member)
    {
      LambdaExpression lambda;
      // Results are cached per visitor, including null misses, so each member is resolved once per
      // translation, except where the receiver is a constant: a lambda read from one instance is
      // not reused for another. Add cannot collide because of the check above.
      if (!_mappings.TryGetValue(member, out lambda))
      {
        lambda = _mappingLookup(member);
        if (lambda == null)
        {
          // Inherited attributes count as well.
          var attr = member.GetCustomAttributes(typeof(MapToExpressionAttribute), true).FirstOrDefault() as MapToExpressionAttribute;
          if (attr != null)
          {
            lambda = GetLambdaFromAttribute(receiver, member.DeclaringType, attr);
          }
        }
        if (receiver == null || receiver.NodeType != ExpressionType.Constant)
        {
          _mappings.Add(member, lambda);
        }
      }
      return lambda;
    }

    private static LambdaExpression GetLambdaFromAttribute(Expression receiver, Type declaringType, MapToExpressionAttribute attr)
    {
      string mapName = attr.MemberName;
      object mapped = GetAttributeValue(receiver, declaringType, mapName);
      var lambda = mapped as LambdaExpression;
      if (lambda == null)
      {
        var expressionMethod = mapped as IExpressionMethod;
        if (expressionMethod != null)
        {
          lambda = expressionMethod.Expression;
        }
        else
        {
          // mapped is never null here, because GetAttributeValue throws on null.
          throw new InvalidCastException(
            string.Format(System.Globalization.CultureInfo.CurrentCulture,
              "Target member '{0}' of {3} on '{1}' has type {2}. Target member must be a {4} or {5}.",
              mapName, declaringType, mapped.GetType(), typeof(MapToExpressionAttribute).Name,
              typeof(LambdaExpression).Name, typeof(ExpressionMethod).Name));
        }
      }
      return lambda;
    }

    private static object GetAttributeValue(Expression receiver, Type declaringType, string mapName)
    {
      // Static members are tried first; the instance lookup runs only when the static lookup
      // yields null.
      object value = GetStaticAttributeValue(declaringType, mapName)
        ?? GetInstanceAttributeValue(receiver, declaringType, mapName);
      if (value == null)
      {
        throw new MissingMemberException(declaringType.FullName, mapName);
      }
      return value;
    }

    private static object GetStaticAttributeValue(Type declaringType, string mapName)
    {
      return GetAttributeValue(declaringType, mapName, null, BindingFlags.Static);
    }

    private static object GetInstanceAttributeValue(Expression receiver, Type declaringType, string mapName)
    {
      // Only a constant receiver, produced by partial evaluation, has an instance to read from.
      if (receiver == null || receiver.NodeType != ExpressionType.Constant)
      {
        return null;
      }
      var constantReceiver = (ConstantExpression)receiver;
      return GetAttributeValue(declaringType, mapName, constantReceiver.Value, BindingFlags.Instance);
    }

    private static object GetAttributeValue(Type declaringType, string mapName, object receiver, BindingFlags bindingFlags)
    {
      var members = declaringType.GetMember(mapName, MemberTypes.Method | MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.NonPublic | bindingFlags);
      foreach (var member in members)
      {
        switch (member.MemberType)
        {
          case MemberTypes.Method:
            var meth = (MethodInfo)member;
            // Only non-generic, parameterless methods qualify; other overloads are skipped.
            if (!meth.IsGenericMethod && meth.GetParameters().Length == 0)
            {
              return meth.Invoke(receiver, new object[0]);
            }
            break;

          case MemberTypes.Field:
            var field = (FieldInfo)member;
            // The first matching field ends the search even when its value is null, which then
            // surfaces as MissingMemberException.
            return field.GetValue(receiver);

          case MemberTypes.Property:
            var prop = (PropertyInfo)member;
            if (prop.CanRead)
            {
              return prop.GetValue(receiver, new object[0]);
            }
            break;
        }
      }
      return null;
    }

    public Expression Replace(Expression exp)
    {
      return Visit(exp);
    }
  }

  /// <summary>
  /// Identifies an expression to be used in place of the attributed member.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
  public sealed class MapToExpressionAttribute : Attribute
  {
    readonly string _memberName;

    /// <summary>Gets the member name.</summary>
    public string MemberName { get { return _memberName; } }

    /// <summary>
    /// Initializes a new instance of the <see cref="MapToExpressionAttribute"/> class.
    /// </summary>
    /// <param name="memberName">The name of a field, property, or method to map to.</param>
    public MapToExpressionAttribute(string memberName)
    {
      _memberName = memberName;
    }
  }
}
