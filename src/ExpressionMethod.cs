using System;
using System.Linq.Expressions;

namespace Overboard.Linq
{
  /// <summary>
  /// An <see cref="Expression"/> wrapper that compiles itself and can be mapped with the <see cref="MapToExpressionAttribute"/>.
  /// </summary>
  public static class ExpressionMethod
  {
    /// <overloads>
    ///   <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.</summary>
    /// </overloads>
    /// <typeparam name="TResult">The return type of the wrapped <see cref="Func{TResult}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Func{TResult}}"/>.</returns>
    public static ExpressionMethod<Func<TResult>> Create<TResult>(Expression<Func<TResult>> expression)
    {
      // Zero-parameter functions get the general wrapper; only the one-parameter form below
      // returns the dedicated two-type-argument subclass.
      return new ExpressionMethod<Func<TResult>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T">The type of the first parameter of the wrapped <see cref="Func{T,TResult}"/>.</typeparam>
    /// <typeparam name="TResult">The return type of the wrapped <see cref="Func{T,TResult}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Func{T,TResult}}"/>.</returns>
    public static ExpressionMethod<T, TResult> Create<T, TResult>(Expression<Func<T, TResult>> expression)
    {
      // Returns ExpressionMethod<T, TResult>, which derives from ExpressionMethod<Func<T,
      // TResult>>, so it can be used wherever the general wrapper is expected.
      return new ExpressionMethod<T, TResult>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter of the wrapped <see cref="Func{T1,T2,TResult}"/>.</typeparam>
    /// <typeparam name="T2">The type of the second parameter of the wrapped <see cref="Func{T1,T2,TResult}"/>.</typeparam>
    /// <typeparam name="TResult">The return type of the wrapped <see cref="Func{T1,T2,TResult}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Func{T1,T2,TResult}}"/>.</returns>
    public static ExpressionMethod<Func<T1, T2, TResult>> Create<T1, T2, TResult>(Expression<Func<T1, T2, TResult>> expression)
    {
      // Multi-parameter functions use the general wrapper directly. When mapped, a call through
      // Invoke becomes an invocation of this lambda with the same arguments, so the parameter
      // order must match the call.
      return new ExpressionMethod<Func<T1, T2, TResult>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter of the wrapped <see cref="Func{T1,T2,T3,TResult}"/>.</typeparam>
    /// <typeparam name="T2">The type of the second parameter of the wrapped <see cref="Func{T1,T2,T3,TResult}"/>.</typeparam>
    /// <typeparam name="T3">The type of the third parameter of the wrapped <see cref="Func{T1,T2,T3,TResult}"/>.</typeparam>
    /// <typeparam name="TResult">The return type of the wrapped <see cref="Func{T1,T2,T3,TResult}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Func{T1,T2,T3,TResult}}"/>.</returns>
    public static ExpressionMethod<Func<T1, T2, T3, TResult>> Create<T1, T2, T3, TResult>(Expression<Func<T1, T2, T3, TResult>> expression)
    {
      return new ExpressionMethod<Func<T1, T2, T3, TResult>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter of the wrapped <see cref="Func{T1,T2,T3,T4,TResult}"/>.</typeparam>
    /// <typeparam name="T2">The type of the second parameter of the wrapped <see cref="Func{T1,T2,T3,T4,TResult}"/>.</typeparam>
    /// <typeparam name="T3">The type of the third parameter of the wrapped <see cref="Func{T1,T2,T3,T4,TResult}"/>.</typeparam>
    /// <typeparam name="T4">The type of the fourth parameter of the wrapped <see cref="Func{T1,T2,T3,T4,TResult}"/>.</typeparam>
    /// <typeparam name="TResult">The return type of the wrapped <see cref="Func{T1,T2,T3,T4,TResult}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Func{T1,T2,T3,T4,TResult}}"/>.</returns>
    public static ExpressionMethod<Func<T1, T2, T3, T4, TResult>> Create<T1, T2, T3, T4, TResult>(Expression<Func<T1, T2, T3, T4, TResult>> expression)
    {
      return new ExpressionMethod<Func<T1, T2, T3, T4, TResult>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.</summary>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Action}"/>.</returns>
    public static ExpressionMethod<Action> Create(Expression<Action> expression)
    {
      // Action expressions are compiled the same way as Func expressions. Mapping Invoke swaps the
      // delegate for the lambda, so the query engine must be able to handle a void body.
      return new ExpressionMethod<Action>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T">The type of the first parameter of the wrapped <see cref="Action{T}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Action{T}}"/>.</returns>
    public static ExpressionMethod<Action<T>> Create<T>(Expression<Action<T>> expression)
    {
      // As with the Func overloads, the expression is compiled as soon as this factory runs.
      return new ExpressionMethod<Action<T>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter of the wrapped <see cref="Action{T1,T2}"/>.</typeparam>
    /// <typeparam name="T2">The type of the second parameter of the wrapped <see cref="Action{T1,T2}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Action{T1,T2}}"/>.</returns>
    public static ExpressionMethod<Action<T1, T2>> Create<T1, T2>(Expression<Action<T1, T2>> expression)
    {
      // This is the same construction path as every other overload; the type arguments only fix
      // the delegate shape.
      return new ExpressionMethod<Action<T1, T2>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter of the wrapped <see cref="Action{T1,T2,T3}"/>.</typeparam>
    /// <typeparam name="T2">The type of the second parameter of the wrapped <see cref="Action{T1,T2,T3}"/>.</typeparam>
    /// <typeparam name="T3">The type of the third parameter of the wrapped <see cref="Action{T1,T2,T3}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Action{T1,T2,T3}}"/>.</returns>
    public static ExpressionMethod<Action<T1, T2, T3>> Create<T1, T2, T3>(Expression<Action<T1, T2, T3>> expression)
    {
      // Three-parameter Action variant. Argument order in the wrapped lambda is preserved when the
      // call is expanded.
      return new ExpressionMethod<Action<T1, T2, T3>>(expression);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ExpressionMethod{TDelegate}"/> class for a given expression.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter of the wrapped <see cref="Action{T1,T2,T3,T4}"/>.</typeparam>
    /// <typeparam name="T2">The type of the second parameter of the wrapped <see cref="Action{T1,T2,T3,T4}"/>.</typeparam>
    /// <typeparam name="T3">The type of the third parameter of the wrapped <see cref="Action{T1,T2,T3,T4}"/>.</typeparam>
    /// <typeparam name="T4">The type of the fourth parameter of the wrapped <see cref="Action{T1,T2,T3,T4}"/>.</typeparam>
    /// <param name="expression">The wrapped <see cref="Expression"/>.</param>
    /// <returns>A new instance of <see cref="ExpressionMethod{Action{T1,T2,T3,T4}}"/>.</returns>
    public static ExpressionMethod<Action<T1, T2, T3, T4>> Create<T1, T2, T3, T4>(Expression<Action<T1, T2, T3, T4>> expression)
    {
      // Four parameters is the widest shape offered here; wider delegates must call the
      // constructor directly.
      return new ExpressionMethod<Action<T1, T2, T3, T4>>(expression);
    }
  }
}
