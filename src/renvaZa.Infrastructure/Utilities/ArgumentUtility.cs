/*
 * Provides guard methods that throw when an argument is null, empty, whitespace or of the wrong
 * type. Otherwise each returns its input, so a check can be used inline in an assignment.
 * CallerArgumentExpression fills the name with the caller's argument text, so calling
 * order.NotNull() reports "order".
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace renvaZa.Infrastructure
{
    public static class ArgumentUtility
    {
        /// <summary>
        /// The class constraint limits this to reference types; [NotNull] tells nullable analysis
        /// that the value is non-null after the call returns.
        /// </summary>
        public static T NotNull<T>(
          [NotNull] this T value,
          [CallerArgumentExpression("value")] string name = "")
          where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }

            return value;
        }

        public static string NotNullOrWhiteSpace(
          [NotNull] this string value,
          [CallerArgumentExpression("value")] string name = "")
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // The single-string ArgumentException constructor takes a message, so the argument
                // text becomes the message rather than ParamName.
                throw new ArgumentException(name);
            }

            return value;
        }

        public static T[] NotNullOrEmpty<T>(
          [NotNull] this T[] value,
          [CallerArgumentExpression("value")] string name = "")
        {
            // A null array also throws ArgumentException here, not ArgumentNullException.
            if (value == null ||
                value.Length == 0)
            {
                throw new ArgumentException(name);
            }

            return value;
        }

        public static Type IsOfType<T>(this Type targetType, [CallerArgumentExpression("targetType")] string name = "")
        {
            // This is an exact type match, so a derived type or an interface implementation fails
            // the check.
            if (targetType != typeof(T))
            {
                throw new System.InvalidOperationException($"Conversion to {targetType.Name} not supported. Argument {name}.");
            }

            return targetType;
        }
    }
}
