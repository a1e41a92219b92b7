/*
 * Combines two predicate expressions of type Expression<Func<T, bool>> into one. The result stays
 * an expression tree rather than a compiled delegate. Each input lambda has its own parameter
 * object, so both bodies are rewritten by a nested visitor to use one new shared parameter. They
 * are then joined with a short-circuit AND or OR, and a single-parameter lambda is wrapped around
 * them.
 */
using System;
using System.Linq.Expressions;

namespace renvaZa.Infrastructure
{
    public static class ExpressionExtensions
    {
        public static Expression<Func<T, bool>> AndAlso<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {
            // A fresh parameter is needed because a lambda whose body still refers to the two
            // original parameters would not be bound to them and would fail when compiled.
            var param = Expression.Parameter(typeof(T));

            // Only Parameters[0] is replaced; Func<T, bool> has exactly one parameter.
            var exprBody1 = new ReplaceExpressionVisitor(expr1.Parameters[0], param).Visit(expr1.Body);
            var exprBody2 = new ReplaceExpressionVisitor(expr2.Parameters[0], param).Visit(expr2.Body);

            // AndAlso evaluates the second body only when the first is true.
            var exprBodyX = Expression.AndAlso(exprBody1, exprBody2);

            return Expression.Lambda<Func<T, bool>>(exprBodyX, param);
        }

        public static Expression<Func<T, bool>> OrElse<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {
            var param = Expression.Parameter(typeof(T));

            var exprBody1 = new ReplaceExpressionVisitor(expr1.Parameters[0], param).Visit(expr1.Body);
            var exprBody2 = new ReplaceExpressionVisitor(expr2.Parameters[0], param).Visit(expr2.Body);

            // OrElse evaluates the second body only when the first is false.
            var exprBodyX = Expression.OrElse(exprBody1, exprBody2);

            return Expression.Lambda<Func<T, bool>>(exprBodyX, param);
        }

        /// <summary>
        /// Rewrites a tree by swapping every occurrence of one expression node for another.
        /// </summary>
        class ReplaceExpressionVisitor : ExpressionVisitor
        {
            private readonly Expression _oldValue;
            private readonly Expression _newValue;

            public ReplaceExpressionVisitor(Expression oldValue, Expression newValue)
            {
                _oldValue = oldValue;
                _newValue = newValue;
            }

            public override Expression Visit(Expression node)
            {
                // The comparison is by reference, so only the exact parameter object from the
                // source lambda is swapped; other parameters of the same type are kept.
                // Non-matching nodes are walked recursively through base.Visit.
                return node == _oldValue ? _newValue : base.Visit(node);
            }
        }
    }
}
